/*
 * Drives a two-level payment picker. The constructor fills the first level from
 * AppData.PaymentMode: mode 8 gives keys 1 and 2, mode 9 gives keys 3, 4 and 5, and any other mode
 * leaves it empty. PickerCommand runs after a first-level choice, builds the second-level list for
 * the chosen key, and sets IsShow to reveal or hide that list.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelveVel.ViewModels
{
    public class Collection3PageViewModel : ViewModelBase
    {
        private bool isShow;
        private PickerItem<int> paymentLevel1;
        private PickerItem<int> paymentLevel2;
        private ObservableCollection<PickerItem<int>> paymentLevel1List;
        private ObservableCollection<PickerItem<int>> paymentLevel2List;

        public bool IsShow { get => isShow; set => SetProperty(ref isShow, value); }
        public PickerItem<int> PaymentLevel1 { get => paymentLevel1; set => SetProperty(ref paymentLevel1, value); }
        public PickerItem<int> PaymentLevel2 { get => paymentLevel2; set => SetProperty(ref paymentLevel2, value); }
        public ObservableCollection<PickerItem<int>> PaymentLevel1List { get => paymentLevel1List; set => SetProperty(ref paymentLevel1List, value); }
        public ObservableCollection<PickerItem<int>> PaymentLevel2List { get => paymentLevel2List; set => SetProperty(ref paymentLevel2List, value); }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand PickerCommand { get; }

        public Collection3PageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            this.PickerCommand = new DelegateCommand(OnPickerCommand);

            var list = new List<PickerItem<int>>();
			// These are two separate ifs, but the mode can equal only one value, so at most one
			// block runs.
			if (AppData.PaymentMode == 8)
			{
                // The same label gets a different key per mode; "contribution" is 1 under mode 8
                // and 3 under mode 9, so later logic selects by key, not by text.
                list.Add(new PickerItem<int> { Key = 1, Value = "contribution" });
                list.Add(new PickerItem<int> { Key = 2, Value = "Short-term loan" });
			}
			if (AppData.PaymentMode == 9)
			{
                list.Add(new PickerItem<int> { Key = 3, Value = "contribution" });
                list.Add(new PickerItem<int> { Key = 4, Value = "Short-term loan" });
                list.Add(new PickerItem<int> { Key = 5, Value = "Housing Loan" });
			}

            this.PaymentLevel1List = new ObservableCollection<PickerItem<int>>(list);
		}

        private void OnPickerCommand()
        {
            // Nothing happens until a first-level item is selected.
            if (this.PaymentLevel1 == null)
                return;
            var list = new List<PickerItem<int>>();
            // Only keys 2 and 5 have sub-options; key 4, the short-term loan entry under mode 9,
            // falls through to the else branch.
            if (this.PaymentLevel1.Key == 2)
            {
                this.IsShow = true;
                list.Add(new PickerItem<int> { Key = 1, Value = "Salary Loan" });
                list.Add(new PickerItem<int> { Key = 2, Value = "Calamity Loan" });
                list.Add(new PickerItem<int> { Key = 3, Value = "Emergency Loan" });
                list.Add(new PickerItem<int> { Key = 4, Value = "Educational Loan" });
                // A new collection replaces the old one, so the second picker rebinds to fresh
                // items.
                this.PaymentLevel2List = new ObservableCollection<PickerItem<int>>(list);
            }
            else if (paymentLevel1.Key == 5)
            {
                this.IsShow = true;
                list.Add(new PickerItem<int> { Key = 5, Value = "Principal" });
                list.Add(new PickerItem<int> { Key = 6, Value = "Amortization" });
                list.Add(new PickerItem<int> { Key = 7, Value = "Full Payment" });
                this.PaymentLevel2List = new ObservableCollection<PickerItem<int>>(list);
            }
            else
            {
                // PaymentLevel2List and PaymentLevel2 keep their previous values here; they are
                // hidden, not cleared.
                this.IsShow = false;
            }
        }
    }
}
