/*
 * Holds the state of a page where the user picks a start and end month and a monthly amount, and
 * derives a total from them. The constructor sets today's dates, a 24-month limit, a default
 * amount of 1000 and a list of picker amounts. It also clears the dates in AppData, then calls Sum
 * once. Every picker and text-change command leads into Sum, which chooses one of three pricing
 * modes from AppData.PaymentLevel1 and AppData.PaymentType. Confirm copies the total and dates
 * into AppData and navigates to "Rate3Page", so AppData receives whatever the last Sum call
 * produced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class NorlaTraDatePageViewModel : ViewModelBase
    {
        #region Property

        private bool startEnabled;
        public bool StartEnabled
        {
            get { return startEnabled; }
            set { SetProperty(ref startEnabled, value); }
        }


        private bool endEnabled;
        public bool EndEnabled
        {
            get { return endEnabled; }
            set { SetProperty(ref endEnabled, value); }
        }

        /// <summary>
        /// IsShow and CanEdit are set only in Sum. IsShow is true only in the PaymentLevel1 == 1
        /// mode, and CanEdit only in the fallback mode.
        /// </summary>
        private bool isShow;
        public bool IsShow
        {
            get { return isShow; }
            set { SetProperty(ref isShow, value); }
        }

        private bool canEdit;
        public bool CanEdit
        {
            get { return canEdit; }
            set { SetProperty(ref canEdit, value); }
        }
        
        private int amount;
        public int Amount
        {
            get { return amount; }
            set { SetProperty(ref amount, value); }
        }
        
        /// <summary>
        /// The Key of the selected entry is the monthly amount when PaymentLevel1 is 1. In that
        /// mode Amount is ignored.
        /// </summary>
        private PickerItem<int> amountItem;

        public PickerItem<int> AmountItem
        {
            get { return amountItem; }
            set { SetProperty(ref amountItem, value); }
        }

        private ObservableCollection<PickerItem<int>> amountItemList;

        public ObservableCollection<PickerItem<int>> AmountItemList
        {
            get { return amountItemList; }
            set { SetProperty(ref amountItemList, value); }
        }
        
        private int totalAmount;
        public int TotalAmount
        {
            get { return totalAmount; }
            set { SetProperty(ref totalAmount, value); }
        }
        
        private DateTime startDate;
        public DateTime StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }
        
        private DateTime endDate;
        public DateTime EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }
        
        private DateTime minimumDate;
        public DateTime MinimumDate
        {
            get { return minimumDate; }
            set { SetProperty(ref minimumDate, value); }
        }

        /// <summary>
        /// Starts at 24 months past today and moves to 24 months past StartDate whenever the first
        /// picker fires.
        /// </summary>
        private DateTime maximumDate;
        public DateTime MaximumDate
        {
            get { return maximumDate; }
            set { SetProperty(ref maximumDate, value); }
        }
        #endregion
        #region DelegateCommand
        public DelegateCommand Picker1Command { get; }
        public DelegateCommand Picker2Command { get; }
        public DelegateCommand Picker3Command { get; }
        public DelegateCommand ConfirmCommand { get; }
        public DelegateCommand<string> TextChangedCommand { get; }
        
        #endregion
        public NorlaTraDatePageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            #region 初始化
            // Backing fields are assigned directly, so these four values raise no property-changed
            // notification, unlike the setters below.
            startDate = DateTime.Today;
            endDate = DateTime.Today;
            minimumDate = DateTime.Today;
            maximumDate = DateTime.Today.AddMonths(24);
            StartEnabled = true;
            EndEnabled = true;
            Amount = 1000;

            // Cleared so that AppData holds no dates from an earlier visit until Confirm stores
            // new ones.
            AppData.NorlaTraStartDate = null;
            AppData.NorlaTraEndDate = null;
            #endregion
            #region 指令
            Picker1Command = new DelegateCommand(OnPicker1Command);
            Picker2Command = new DelegateCommand(OnPicker2Command);
            Picker3Command = new DelegateCommand(OnPicker3Command);
            ConfirmCommand = new DelegateCommand(OnConfirmCommand);
            #endregion
            #region 数据初始化

            // Builds 25 entries for i from 0 to 24, with keys 960, 1020, … up to 960 + 24*60 =
            // 2400. Each entry's display value is its key as a string.
            var List = new List<PickerItem<int>>();
            for (int i = 0; i <= 24; i++)
            {
                var j = 960 + i * 60;
                List.Add(new PickerItem<int>()
                {
                    Key = j,
                    Value = j.ToString()
                });
            }

            AmountItemList = new ObservableCollection<PickerItem<int>>(List);

            #endregion
            // Runs before any selection. In the PaymentLevel1 == 1 mode AmountItem is still null
            // here, so TotalAmount starts at 0.
            Sum();
            TextChangedCommand = new DelegateCommand<string>(TextChanged);
        }
        #region 计算
        private void Sum()
        {
            if (AppData.PaymentLevel1 == 1)
            {
                IsShow = true;
                CanEdit = false;
                if (AmountItem != null)
                {
                    // Inclusive month count that ignores days. A March 2024 start and May 2024 end
                    // give (2024*12+5) - (2024*12+3) + 1 = 3, so TotalAmount = AmountItem.Key * 3.
                    // The same start and end month gives 1.
                    int m = EndDate.Year * 12 + EndDate.Month - (StartDate.Year * 12 + StartDate.Month) + 1;
                    TotalAmount = AmountItem.Key * m;
                }
                else
                {
                    TotalAmount = 0;
                }
            }
            else if (AppData.PaymentType == 6)
            {
                // Fixed-term mode sets StartDate to the current date and time and EndDate to 11
                // months later, which is 12 months inclusive. End editing is disabled, and the
                // total is a constant rather than derived from an amount.
                IsShow = false;
                CanEdit = false;
                StartDate = DateTime.Now;
                EndDate = StartDate.AddMonths(11);
                EndEnabled = false;
                TotalAmount = 2400; 
            }
            else
            {
                IsShow = false;
                CanEdit = true;
                // Uses the same month count, multiplied by Amount. The default 1000 over a single
                // month gives 1000.
                int i = EndDate.Year * 12 + EndDate.Month - (StartDate.Year * 12 + StartDate.Month) + 1;
                TotalAmount = Amount * i; 
            }
        }
        #endregion
        #region 指令

        private async void OnConfirmCommand()
        {
            _=StartDate;
            _= EndDate;
            // Stores the last computed total as is; nothing is recalculated here.
            AppData.NorlaTraAmount = TotalAmount;
            AppData.NorlaTraStartDate = StartDate;
            AppData.NorlaTraEndDate = EndDate;
            await NavigationService.NavigateAsync("Rate3Page");
        }

        private void OnPicker1Command()
        {
            // A new start resets the end to the same month, giving a one-month range, and caps the
            // end picker at 24 months past the new start before recomputing.
            EndDate = StartDate;
            MaximumDate = StartDate.AddMonths(24);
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
        /// The text argument is not read; the total is recomputed from the current Amount.
        /// </summary>
        private void TextChanged(string p)
        {
            Sum();
        }
        #endregion
    }
}
