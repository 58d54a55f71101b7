/*
 * Lets the user pick a monthly amount and a start and end month, keeps a running total in
 * TotalAmount, and on confirm stores the total and both dates in AppData before opening Rate3Page.
 * The constructor builds the amount and start-month lists, then calls OnPicker1Command, which
 * rebuilds the end-month list from the chosen start and calls Sum. Every picker or text change
 * goes through Sum. Depending on AppData.PaymentLevel1 and AppData.PaymentType, Sum uses a picked
 * amount times the inclusive month count, a fixed 2400, or the typed Amount times the month count,
 * and sets IsShow and CanEdit to match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;

namespace BelveVel.ViewModels
{
    public class NorlaTraDatePageViewModel : ViewModelBase
    {
        /// <summary>
        /// StartEnabled and EndEnabled are only set to true in the constructor and are not changed
        /// elsewhere here.
        /// </summary>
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

        private bool isShow;
        public bool IsShow
        {
            get => isShow;
            set => SetProperty(ref isShow, value);
        }
        private bool canEdit;
        public bool CanEdit
        {
            get => canEdit;
            set => SetProperty(ref canEdit, value);
        }
        /// <summary>
        /// Amount is the typed monthly value. Only the last branch of Sum reads it, and it starts
        /// at 1000.
        /// </summary>
        private int amount;
        public int Amount
        {
            get => amount;
            set => SetProperty(ref amount, value);
        }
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
        /// EndDateIndex is reset to 0 each time the end-month list is rebuilt.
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
        private int totalAmount;
        public int TotalAmount
        {
            get => totalAmount;
            set => SetProperty(ref totalAmount, value);
        }
        /// <summary>
        /// MinimumDate and MaximumDate span today to 24 months ahead.
        /// </summary>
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

        public DelegateCommand Picker1Command { get; }
        public DelegateCommand Picker2Command { get; }
        public DelegateCommand Picker3Command { get; }
        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand<string> TextChangedCommand { get; }

        public NorlaTraDatePageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // These two are written to the fields directly, so no change notification is raised
            // during construction.
            minimumDate = DateTime.Today;
            maximumDate = DateTime.Today.AddMonths(24);
            StartEnabled = true;
            EndEnabled = true;
            Amount = 1000;
            // Clearing the stored dates means AppData holds no start or end until Confirm writes
            // new ones.
            AppData.NorlaTraStartDate = null;
            AppData.NorlaTraEndDate = null;
            Picker1Command = new DelegateCommand(OnPicker1Command);
            Picker2Command = new DelegateCommand(OnPicker2Command);
            Picker3Command = new DelegateCommand(OnPicker3Command);
            ConfirmCommand = new DelegateCommand(OnConfirmCommand);
            List<PickerItem<int>> amounts = new List<PickerItem<int>>();
            // The loop makes 25 entries from 960 to 2400 in steps of 60: i = 0 gives 960, i = 1
            // gives 1020, i = 24 gives 2400. Key and Value carry the same number.
            for (int i = 0; i <= 24; i++)
            {
                var tmp = 960 + i * 60;
                amounts.Add(new PickerItem<int>
                {
                    Key = tmp,
                    Value = tmp.ToString()
                });
            }
            AmountItemList = new ObservableCollection<PickerItem<int>>(amounts);

            List<PickerItem<DateTime>> tmpStartList = new List<PickerItem<DateTime>>();
            // Keys keep today's day of month. AddMonths clamps to the last valid day, so January
            // 31 plus one month lands on the last day of February.
            DateTime now = DateTime.Now.Date;

            // For PaymentType 4, the earlier months of the current year are put in front of the
            // list, keyed on the 1st. In April, diff is 3 and January to March are added. In
            // January, diff is 0 and nothing is added.
            if (AppData.PaymentType == 4)
            {
                DateTime dTime = new DateTime(now.Year, 1, 1);
                int diff = now.Month - dTime.Month;
                if (diff > 0)
                {
                    for (int i = 0; i <= diff - 1; i++)
                    {
                        var tmp = new PickerItem<DateTime> { Key = dTime.AddMonths(i) };
                        DateTime month = dTime.AddMonths(i);
                        tmp.Value = month.ToString("yyyy/MM");
                        if (i == 0)
                        {
                            // This January selection is overwritten by the second loop, so the
                            // default start is always the current month.
                            StartDateItem = tmp;
                        }
                        tmpStartList.Add(
                        tmp);
                    }
                }
            }
            // These are 24 start months, from the current month through 23 months ahead.
            for (int i = 0; i <= 23; i++)
            {
                var tmp = new PickerItem<DateTime> { Key = now.AddMonths(i) };
                DateTime month = now.AddMonths(i);
                tmp.Value = month.ToString("yyyy/MM");
                if (i == 0)
                {
                    StartDateItem = tmp;
                }
                tmpStartList.Add(
                tmp);
            }
            StartDateItemList = new ObservableCollection<PickerItem<DateTime>>(tmpStartList);
            // OnPicker1Command reads StartDateItem.Key, so it needs a start item; the loop above
            // always sets one at i == 0.
            OnPicker1Command();
            TextChangedCommand = new DelegateCommand<string>(TextChanged);
        }
        /// <summary>
        /// The branch order matters: PaymentLevel1 == 1 is checked first, so the fixed PaymentType
        /// 6 total applies only when PaymentLevel1 is not 1.
        /// </summary>
        private void Sum()
        {
            if (AppData.PaymentLevel1 == 1)
            {
                IsShow = true;
                CanEdit = false;
                if (AmountItem != null && StartDateItem != null && EndDateItem != null)
                {
                    // This is an inclusive month count. A start in March and an end in February of
                    // the next year gives (12(Y+1)+2) − (12Y+3) + 1 = 12. With a picked amount of
                    // 1020, TotalAmount becomes 12240.
                    int diff = (EndDateItem.Key.Year * 12 + EndDateItem.Key.Month) - (StartDateItem.Key.Year * 12 + StartDateItem.Key.Month) + 1;
                    TotalAmount = AmountItem.Key * diff;
                }
                else
                {
                    TotalAmount = 0;
                }
            }
            else if (AppData.PaymentType == 6)
            {
                // For PaymentType 6 the total is fixed at 2400 and the amount cannot be edited,
                // whatever dates are picked.
                IsShow = false;
                CanEdit = false;
                TotalAmount = 2400;
            }
            else
            {
                // The fallback rule lets the user type Amount. With the same start and end month
                // the count is 1, so the default Amount gives a total of 1000.
                IsShow = false;
                CanEdit = true;
                if (StartDateItem != null && EndDateItem != null)
                {
                    DateTime end = EndDateItem.Key;
                    DateTime start = StartDateItem.Key;
                    int diff = (end.Year * 12 + end.Month) - (start.Year * 12 + start.Month) + 1;
                    TotalAmount = Amount * diff;
                }
                else
                {
                    TotalAmount = 0;
                }
            }
        }
        /// <summary>
        /// TotalAmount is stored as Sum last computed it; it is not recalculated here.
        /// </summary>
        private async void OnConfirmCommand()
        {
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
            AppData.NorlaTraAmount = TotalAmount;
            AppData.NorlaTraStartDate = StartDateItem.Key;
            AppData.NorlaTraEndDate = EndDateItem.Key;
            // Without a leading "/", this pushes Rate3Page onto the current stack, so the user can
            // come back to this page.
            await NavigationService.NavigateAsync("Rate3Page");
        }
        /// <summary>
        /// Rebuilds the end-month choices from the chosen start. PaymentType 6 gets one entry 11
        /// months after the start, a 12-month inclusive span. Other types get 24 entries that begin
        /// with the start month itself, so an end before the start cannot be picked.
        /// </summary>
        private void OnPicker1Command()
        {
            EndDateIndex = 0;
            List<PickerItem<DateTime>> items = new List<PickerItem<DateTime>>();
            DateTime dTime = StartDateItem.Key.Date;
            if (AppData.PaymentType == 6)
            {
                var first = new PickerItem<DateTime>
                {
                    Key = dTime.AddMonths(11),
                    Value = dTime.AddMonths(11).ToString("yyyy/MM")
                };
                items.Add(first);
            }
            else
            {
                for (int i = 0; i <= 23; i++)
                {
                    var item = new PickerItem<DateTime>
                    {
                        Key = dTime.AddMonths(i),
                        Value = dTime.AddMonths(i).ToString("yyyy/MM")
                    };
                    items.Add(item);
                }
            }
            EndDateItemList = new ObservableCollection<PickerItem<DateTime>>(items);
            if (AppData.PaymentType == 6)
            {
                EndDateIndex = 1;
            }
            // EndDateItem is not cleared here, so the total uses whatever end item is currently
            // bound until the end picker changes it.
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
        /// <summary>
        /// The text argument is ignored; Sum recomputes from the current Amount property.
        /// </summary>
        private void TextChanged(string p) { Sum(); }
    }
}
