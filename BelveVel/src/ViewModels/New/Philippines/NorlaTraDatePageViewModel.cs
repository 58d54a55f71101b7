/*
 * Lets the user choose a start month, an end month and a monthly amount, and shows the total for
 * that period. The constructor builds the start list and then calls OnPicker1Command, which builds
 * the end list from the chosen start and calls Sum. Every picker change and text change also ends
 * in Sum, which picks one of three pricing modes from AppData.PaymentLevel1 and
 * AppData.PaymentType. OnConfirmCommand writes the total and both dates into AppData, where they
 * outlive this instance, and then opens the next page.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class NorlaTraDatePageViewModel : ViewModelBase
    {
        #region Property

        private bool startEnabled;
        public bool StartEnabled
        {
            get => startEnabled;
            set => SetProperty(ref startEnabled, value);
        }

        private bool endEnabled;
        public bool EndEnabled
        {
            get => endEnabled;
            set => SetProperty(ref endEnabled, value);
        }

        /// <summary>
        /// True only in Sum's PaymentLevel1 == 1 mode.
        /// </summary>
        private bool isShow;
        public bool IsShow
        {
            get => isShow;
            set => SetProperty(ref isShow, value);
        }

        /// <summary>
        /// True only in the mode where the typed Amount is multiplied by the month count.
        /// </summary>
        private bool canEdit;
        public bool CanEdit
        {
            get => canEdit;
            set => SetProperty(ref canEdit, value);
        }

        private int amount;
        public int Amount
        {
            get => amount;
            set => SetProperty(ref amount, value);
        }

        /// <summary>
        /// Read by Sum only when PaymentLevel1 is 1. While it is null, that mode gives a total of
        /// 0.
        /// </summary>
        private PickerItem<int> amountItem;
        public PickerItem<int> AmountItem
        {
            get => amountItem;
            set => SetProperty(ref amountItem, value);
        }

        private ObservableCollection<PickerItem<int>> amountItemList;
        public ObservableCollection<PickerItem<int>> AmountItemList
        {
            get => amountItemList;
            set => SetProperty(ref amountItemList, value);
        }


        private PickerItem<DateTime> startDateItem;
        public PickerItem<DateTime> StartDateItem
        {
            get => startDateItem;
            set => SetProperty(ref startDateItem, value);
        }

        private ObservableCollection<PickerItem<DateTime>> startDateItemList;
        public ObservableCollection<PickerItem<DateTime>> StartDateItemList
        {
            get => startDateItemList;
            set => SetProperty(ref startDateItemList, value);
        }

        private PickerItem<DateTime> endDateItem;
        public PickerItem<DateTime> EndDateItem
        {
            get => endDateItem;
            set => SetProperty(ref endDateItem, value);
        }

        /// <summary>
        /// Set to 0 each time the end list is rebuilt. Outside payment type 6, index 0 is the entry
        /// for the start month itself.
        /// </summary>
        private int endDateIndex;
        public int EndDateIndex
        {
            get => endDateIndex;
            set => SetProperty(ref endDateIndex, value);
        }

        private ObservableCollection<PickerItem<DateTime>> endDateItemList;
        public ObservableCollection<PickerItem<DateTime>> EndDateItemList
        {
            get => endDateItemList;
            set => SetProperty(ref endDateItemList, value);
        }

        // The monthly amount and the period total of the last confirm.
        private static int confirmedAmount, confirmedTotal;

        private int totalAmount;
        public int TotalAmount
        {
            get => totalAmount;
            set => SetProperty(ref totalAmount, value);
        }

        private DateTime minimumDate;
        public DateTime MinimumDate
        {
            get => minimumDate;
            set => SetProperty(ref minimumDate, value);
        }

        private DateTime maximumDate;
        public DateTime MaximumDate
        {
            get => maximumDate;
            set => SetProperty(ref maximumDate, value);
        }
        #endregion Property

        #region Command
        public DelegateCommand Picker1Command { get; }
        public DelegateCommand Picker2Command { get; }
        public DelegateCommand Picker3Command { get; }

        public DelegateCommand ConfirmCommand { get; }

        public DelegateCommand<string> TextChangedCommand { get; }
        #endregion Command

        public NorlaTraDatePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            // The date range runs from today to the same day 24 months later, the same reach as
            // the 24-entry month lists.
            minimumDate = DateTime.Today;
            maximumDate = DateTime.Today.AddMonths(24);

            StartEnabled = true;
            EndEnabled = true;
            // A stored amount of 0 falls back to 1, so the editable total never starts at 0
            // because of an unset value. A period total stored by an earlier confirm gives back
            // the monthly amount it was worked out from.
            Amount = AppData.NorlaTraAmount == 0 ? 1 : AppData.NorlaTraAmount == confirmedTotal ? confirmedAmount : AppData.NorlaTraAmount;
            // Cleared so that the dates in AppData come only from a confirm on this instance.
            // Until that happens they stay null.
            AppData.NorlaTraStartDate = null;
            AppData.NorlaTraEndDate = null;

            Picker1Command = new DelegateCommand(OnPicker1Command);
            Picker2Command = new DelegateCommand(OnPicker2Command);
            Picker3Command = new DelegateCommand(OnPicker3Command);
            ConfirmCommand = new DelegateCommand(OnConfirmCommand);

            // Builds 35 fixed amount choices from 1040 in steps of 65. For example, i = 0 gives
            // 1040, i = 1 gives 1105 and i = 34 gives 1040 + 34 * 65 = 3250.
            List<PickerItem<int>> marr = new List<PickerItem<int>>();
            for (int i = 0; i <= 34; i++)
            {
                int k = 1040 + i * 65;
                marr.Add(new PickerItem<int>
                {
                    Key = k,
                    Value = k.ToString()
                });
            }
            AmountItemList = new ObservableCollection<PickerItem<int>>(marr);

            List<PickerItem<DateTime>> arr = new List<PickerItem<DateTime>>();
            var now = DateTime.Now.Date;
            // For payment type 4, the start list first gets the earlier months of the current
            // year, each keyed on the first day of its month. In month 3, m is 2, so January and
            // February are added; in January, m is 0 and nothing is added. The StartDateItem
            // chosen at k == 0 is replaced by the loop below.
            if (AppData.PaymentType == 4)
            {
                var dayStart = new DateTime(now.Year, 1, 1);
                var m = now.Month - dayStart.Month;
                if (m > 0)
                {
                    for (int k = 0; k <= m - 1; k++)
                    {
                        PickerItem<DateTime> p = new PickerItem<DateTime>
                        {
                            Key = dayStart.AddMonths(k),
                            Value = dayStart.AddMonths(k).ToString("yyyy/MM")
                        };
                        if (k == 0)
                        {
                            StartDateItem = p;
                        }
                        arr.Add(p);
                    }
                }
            }

            // Adds 24 entries, one per month from today onward. Each keeps today's day of the
            // month, and AddMonths moves to the month's last day when that day does not exist.
            // Only the year and month appear in the text. Setting StartDateItem at i == 0 makes
            // the current month the default start.
            for (int i = 0; i <= 23; i++)
            {
                PickerItem<DateTime> p = new PickerItem<DateTime>
                {
                    Key = now.AddMonths(i),
                    Value = now.AddMonths(i).ToString("yyyy/MM")
                };
                if (i == 0)
                {
                    StartDateItem = p;
                }
                arr.Add(p);
            }
            StartDateItemList = new ObservableCollection<PickerItem<DateTime>>(arr);

            // Builds the end list and the first total. It must run after StartDateItem is set,
            // because OnPicker1Command reads StartDateItem.Key.
            OnPicker1Command();
            TextChangedCommand = new DelegateCommand<string>(TextChanged);
        }

        /// <summary>
        /// Recomputes TotalAmount from scratch on every call. The day of each date is ignored, and
        /// both the start month and the end month count. A missing item gives 0 rather than an
        /// exception.
        /// </summary>
        private void Sum()
        {
            // In this mode the monthly amount comes from the fixed picker list and cannot be
            // typed.
            if (AppData.PaymentLevel1 == 1)
            {
                IsShow = true;
                CanEdit = false;
                if (AmountItem != null && StartDateItem != null && EndDateItem != null)
                {
                    // Gives an inclusive month count. Start month 11 of one year and end month 2
                    // of the next give (12 + 2) - 11 + 1 = 4, so a monthly 1105 totals 4420.
                    var m = EndDateItem.Key.Year * 12 + EndDateItem.Key.Month - (StartDateItem.Key.Year * 12 + StartDateItem.Key.Month) + 1;
                    TotalAmount = AmountItem.Key * m;
                }
                else
                {
                    TotalAmount = 0;
                }
            }
            else
            {
                // Payment type 6 is a flat 2400 that uses neither the dates nor Amount.
                if (AppData.PaymentType == 6)
                {
                    IsShow = false;
                    CanEdit = false;
                    TotalAmount = 2400;
                }
                else
                {
                    IsShow = false;
                    CanEdit = true;
                    if (StartDateItem != null && EndDateItem != null)
                    {
                        var date1 = EndDateItem.Key;
                        var date2 = StartDateItem.Key;
                        // Uses the same inclusive count as above, but multiplies the typed Amount
                        // instead of a picker choice.
                        int m = date1.Year * 12 + date1.Month - (date2.Year * 12 + date2.Month) + 1;
                        TotalAmount = Amount * m;
                    }
                    else
                    {
                        TotalAmount = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Both dates are required. The stored NorlaTraAmount is the period total, not the monthly
        /// amount.
        /// </summary>
        private async void OnConfirmCommand()
        {
            // Only the two dates are checked. The total goes into AppData as computed, including a
            // total of 0.
            if (StartDateItem == null)
            {
                await DisplayAlertAsync(Language.Warning, "Please input Start Date");
                return;
            }
            if (EndDateItem == null)
            {
                await DisplayAlertAsync(Language.Warning, "Please input End Date");
                return;
            }
            AppData.NorlaTraAmount = this.TotalAmount;
            // Kept so that a new instance that finds this total in AppData.NorlaTraAmount restores
            // this monthly Amount instead.
            confirmedAmount = Amount;
            confirmedTotal = TotalAmount;
            AppData.NorlaTraStartDate = StartDateItem.Key;
            AppData.NorlaTraEndDate = EndDateItem.Key;

            // On iOS major version 12, the page is pushed onto the current stack. On other iOS
            // versions, the leading "/" makes Prism navigate absolutely and replace the stack.
            // Other platforms push.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                {
                    await NavigationService.NavigateAsync("PHPIRamitRatePage");
                }
                else
                {
                    await NavigationService.NavigateAsync($"/PHPIRamitRatePage");
                }
            }
            else
            {
                await NavigationService.NavigateAsync("PHPIRamitRatePage");
            }
        }

        /// <summary>
        /// Requires StartDateItem to be non-null, because its Key is read below.
        /// </summary>
        private void OnPicker1Command()
        {
            EndDateIndex = 0;
            var c = StartDateItemList.Where(w => w.Value == StartDateItem.Value).DefaultIfEmpty().First();

            List<PickerItem<DateTime>> arr = new List<PickerItem<DateTime>>();
            var dt = StartDateItem.Key.Date;
            // For payment type 6, the end list has one entry, 11 months after the start. Sum's
            // inclusive count turns that into a 12-month period.
            if (AppData.PaymentType == 6)
            {
                PickerItem<DateTime> p = new PickerItem<DateTime>
                {
                    Key = dt.AddMonths(11),
                    Value = dt.AddMonths(11).ToString("yyyy/MM")
                };
                arr.Add(p);
            }
            else
            {
                // Other types get 24 end choices, from the start month through start + 23 months.
                for (var i = 0; i <= 23; i++)
                {
                    PickerItem<DateTime> p = new PickerItem<DateTime>
                    {
                        Key = dt.AddMonths(i),
                        Value = dt.AddMonths(i).ToString("yyyy/MM")
                    };
                    arr.Add(p);
                }
            }
            EndDateItemList = new ObservableCollection<PickerItem<DateTime>>(arr);
            if (AppData.PaymentType == 6)
            {
                EndDateIndex = 1;
            }
            Sum();
        }

        private void OnPicker2Command()
        {
            Sum();
        }

        private void OnPicker3Command()
        {
            Sum();
        }

        private void TextChanged(string p)
        {
            // The text argument is ignored. Sum reads the Amount property, so the total follows
            // whatever Amount holds when this runs.
            Sum();
        }

    }
}
