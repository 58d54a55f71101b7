/*
 * Lists the user's saved recipients and, on a tap, copies the chosen one into the shared
 * AppData.Order before moving on to the order page. Each time Prism navigates to this page,
 * OnNavigatedTo fetches the list with the stored login token. It maps every JSON item into a
 * RecipientUser and replaces RecipientUsers, which the view binds to. A recipient with status 0
 * cannot be chosen, and tapping it only shows an alert. The add command opens the page for
 * entering a new recipient.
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
    public class Recipient4PageViewModel : ViewModelBase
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
        public Recipient4PageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
			AddCommand = new DelegateCommand(Add);
            ItemTappedCommand = new DelegateCommand<RecipientUser>(ItemTapped);
        }

        /// <summary>
        /// Does nothing for a null argument. When AppData.Order is null a valid tap also has no
        /// effect, so the shared order has to exist before this page is useful.
        /// </summary>
        private async void ItemTapped(RecipientUser user)
		{
            if (user != null)
            {               
                // Status 0 blocks selection. OnNavigatedTo uses Convert.ToInt32, which turns a
                // missing status key into 0, so such entries are blocked as well.
                if (user.Status == 0)
                {
                    await DisplayAlertAsync("1", "152");
                }
                else
                {
					if (AppData.Order != null)
					{
                        // Copies the recipient, bank, contact, reason and location details into
                        // the shared order before navigating. Order.Reson takes the ResonItem
                        // text.
                        AppData.Order.RecipientId = user.id;
                        AppData.Order.BankAccount = user.BankAccount;
                        AppData.Order.BankName = user.BankName;
                        AppData.Order.RecipientName = user.RecipientName;
                        AppData.Order.RecipientID = user.RecipientID;
                        AppData.Order.RecipientPhone = user.Phone;
                        AppData.Order.Address = user.Address;
                        AppData.Order.Reson = user.ResonItem;
                        AppData.Order.Location = user.Location;
						await NavigationService.NavigateAsync("OrderPage");
					}

                }
            }
        }

		private async void Add()
		{
			await NavigationService.NavigateAsync("AddRecipient4Page");
		}

        /// <summary>
        /// Runs each time Prism navigates to this page, so the list is fetched again on every visit
        /// rather than only once.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    DataService data = new DataService();
                    Result result = await data.LoadRecipientListAsync(AppData.LoginToken);

                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var rus = new List<RecipientUser>();

                            // When data is not a JSON array, RecipientUsers keeps its previous
                            // value and no alert appears.
                            if (result.data is JArray ja)
                            {
                                foreach (var js in ja)
                                {
                                    // A missing or non-numeric id throws, which ends the whole
                                    // load in the catch below. Missing text keys become null, and
                                    // PaymentType comes from AppData rather than from the server
                                    // item.
                                    rus.Add(new RecipientUser
                                    {
                                        id = (int)js["id"],
                                        BankAccount = js["BankAccount"]?.ToString(),
                                        BankName = js["BankName"]?.ToString(),
                                        RecipientName = js["RecipientName"]?.ToString(),
                                        login_token = js["login_token"]?.ToString(),
                                        Address = js["Address"]?.ToString(),
                                        PaymentType = AppData.PaymentType,
                                        Phone = js["Phone"]?.ToString(),
                                        RecipientID = js["RecipientID"]?.ToString(),
                                        ResonItem = js["Reson"]?.ToString(),
                                        Status = Convert.ToInt32(js["status"]),
                                        Location = js["Location"]?.ToString()
                                    });
                                }
                                // Assigning a new collection through SetProperty raises the change
                                // notification, so the bound list refreshes in one step. An empty
                                // array still clears the list before the alert below.
                                RecipientUsers = new ObservableCollection<RecipientUser>(rus);
                                if (rus.Count == 0)
                                {
                                    await DisplayAlertAsync("1", "Please add recipient information");
                                }


                            }


                        }
                        else
                        {
                            // A reply with any code other than "0000" shows the server's message
                            // and leaves the list unchanged.
                            await DialogService.DisplayAlertAsync("Gagal", result.message, "Ok");
                        }
                    }
                    else
                    {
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
            // Runs before the page appears. The cast throws InvalidCastException if the Order
            // parameter holds a different type.
            order = (Order)parameters["Order"];
		}
    }
}
