/*
 * Shows the user's saved recipients and lets one be picked for the shared AppData.Order before the
 * order page opens. A pick copies only the recipient id, bank account, bank name and recipient
 * name. OnNavigatedTo loads the list with the stored login token on every visit and replaces the
 * bound RecipientUsers collection. Recipients with status 0 are refused with an alert, and the add
 * command opens the page for a new recipient.
 */
using System;
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System.Collections.ObjectModel;
using BelveVel.Service;
using Newtonsoft.Json.Linq;
using Acr.UserDialogs;

namespace BelveVel.ViewModels
{
    public class RecipientPageViewModel : ViewModelBase
    {
		private Order order { get; set; }
        private RecipientUser itemListSelected;
        public RecipientUser ItemListSelected
        {
            get { return itemListSelected; }
            set 
            { 
                SetProperty(ref itemListSelected, value);               
            }
        }


        private ObservableCollection<RecipientUser> recipientUsers;
        public ObservableCollection<RecipientUser> RecipientUsers
        {
            get { return recipientUsers; }
            set 
            { 
                SetProperty(ref recipientUsers, value);               
            }
        }


        public DelegateCommand AddCommand { get; }
        public DelegateCommand<RecipientUser> ItemTappedCommand { get; set; }
        public RecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
			AddCommand = new DelegateCommand(Add);
            ItemTappedCommand = new DelegateCommand<RecipientUser>(ItemTapped);
        }

        /// <summary>
        /// Has no effect for a null argument, or when AppData.Order has not been set.
        /// </summary>
        private async void ItemTapped(RecipientUser user)
		{
            if (user != null)
            {               
                // Status 0 blocks selection. Because Convert.ToInt32 turns a missing status key
                // into 0, such entries are blocked as well.
                if (user.Status == 0)
                {
                    await DisplayAlertAsync("1", "152");
                }
                else
                {
					if (AppData.Order != null)
					{
                        AppData.Order.RecipientId = user.id;
                        AppData.Order.BankAccount = user.BankAccount;
                        AppData.Order.BankName = user.BankName;
                        AppData.Order.RecipientName = user.RecipientName;

						await NavigationService.NavigateAsync("OrderPage");
					}

                }
            }
        }

		private async void Add()
		{
			await NavigationService.NavigateAsync("AddRecipientPage");
		}

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                // The loading dialog is hidden when the using block ends, whether the load
                // succeeds, reports an error or throws.
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    DataService data = new DataService();
                    Result result = await data.LoadRecipientListAsync(AppData.LoginToken);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var rus = new List<RecipientUser>();

                            // Any data value other than a JSON array leaves the previous list in
                            // place without an alert.
                            if (result.data is JArray ja)
                            {
                                foreach (var js in ja)
                                {
                                    // Only id, bank, name, token and status are read here. An id
                                    // that is missing or not a number throws, and the catch
                                    // reports it with the exception message.
                                    rus.Add(new RecipientUser
                                    {
                                        id = (int)js["id"],
                                        BankAccount = js["BankAccount"]?.ToString(),
                                        BankName = js["BankName"]?.ToString(),
                                        RecipientName = js["RecipientName"]?.ToString(),
                                        login_token = js["login_token"]?.ToString(),
                                        Status = Convert.ToInt32(js["status"])
                                    });
                                }
                                RecipientUsers = new ObservableCollection<RecipientUser>(rus);
                                // An empty array still replaces the list, then prompts the user to
                                // add a recipient with the + button.
                                if (rus.Count == 0)
                                {
                                    await DialogService.DisplayAlertAsync("Peringatan", "Silakan untuk klik + Add nama penerima", "Ok");
                                }


                            }


                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("Gagal", result.message, "Ok");
                        }
                    }
                    else
                    {
                        // A null result from the service is shown as a generic system error.
                        await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
                    }

                }
               
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Called before the page is shown. The cast throws InvalidCastException if the
            // parameter holds a different type.
            order = (Order)parameters["Order"];
		}
    }
}
