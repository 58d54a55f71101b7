/*
 * Shows the saved recipients for the current payment type, loaded from DataService each time the
 * page is shown, and lets the user add, delete or pick one. Picking copies the recipient's bank,
 * contact, reason and location fields into the shared AppData.Order and opens the order page, so
 * an order must already exist in AppData before a pick has any effect. Deleting calls Data3Service
 * and then reruns OnNavigatedTo to refresh the list. AppData supplies the payment type, member id,
 * login token and version passed to these service calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;

namespace BelveVel.ViewModels
{
    /// <summary>
    /// Recipient list for language 3: same flow as the language 2 page but with no name check, and
    /// the location is copied into the order.
    /// </summary>
    public class Recipient3PageViewModel : ViewModelBase
    {
        private Order order { get; set; }

        private RecipientUser itemListSelected;
        public RecipientUser ItemListSelected
        {
            get => itemListSelected;
            set => SetProperty(ref itemListSelected, value, nameof(ItemListSelected));
        }

        private ObservableCollection<RecipientUser> recipientUsers;
        public ObservableCollection<RecipientUser> RecipientUsers
        {
            get => recipientUsers;
            set => this.SetProperty(ref recipientUsers, value, nameof(RecipientUsers));
        }

        public DelegateCommand AddCommand { get; }

        public DelegateCommand<int?> CancelCommand { get; }

        public DelegateCommand<RecipientUser> ItemTappedCommand { get; set; }

        /// <summary>
        /// Each command calls a private handler in this class; the handlers are async void, so a
        /// command returns before the handler's awaited calls finish.
        /// </summary>
        public Recipient3PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : 
            base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
            AddCommand = new DelegateCommand(Add);
            ItemTappedCommand = new DelegateCommand<RecipientUser>(ItemTapped);
            CancelCommand = new DelegateCommand<int?>(Cancel);
        }

        async void ItemTapped(RecipientUser user)
        {
            if (user != null)
            {
                // Status 0 recipients only show a warning; any other status is copied into the
                // pending order, if one exists, before moving to the order page.
                if (user.Status == 0)
                {
                    // The alert text is passed as given, and neither an order update nor
                    // navigation follows for this recipient.
                    await DisplayAlertAsync("1", "152");
                }
                else if (AppData.Order != null)
                {
                    // Every value copied here comes from the tapped item as built in
                    // OnNavigatedTo, so the order gets the data of the last list load and nothing
                    // is fetched again.
                    AppData.Order.RecipientId = user.id;
                    AppData.Order.BankAccount = user.BankAccount;
                    AppData.Order.BankName = user.BankName;
                    AppData.Order.BankID = user.BankID;
                    AppData.Order.RecipientName = user.RecipientName;
                    AppData.Order.RecipientID = user.RecipientID;
                    AppData.Order.RecipientPhone = user.Phone;
                    AppData.Order.Address = user.Address;
                    AppData.Order.Reson = user.ResonItem;
                    // Location comes from the location key during loading and is null when the
                    // server leaves it out.
                    AppData.Order.Location = user.Location;
                    await NavigationService.NavigateAsync("OrderPage");
                }
            }
        }

        async void Add()
        {
            // Payment types 4, 5 and 6 use a separate add page.
            if (AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6)
            {
                await NavigationService.NavigateAsync("AddNorlaTraUserPage");
            }
            else
            {
                await NavigationService.NavigateAsync("AddRecipient3Page");
            }
        }
        
        /// <summary>
        /// Same delete flow as the other recipient page; a null id throws at Value and is caught
        /// below.
        /// </summary>
        async void Cancel(int? id)
        {
            try
            {
                // Nothing is deleted when the user declines, because the delete only runs when the
                // confirm alert returns true.
                if (await DisplayAlertAsync("1", "Delete or not?", "128", "129"))
                {
                    using (UserDialogs.Instance.Loading("讀取中....", null, null, true))
                    {
                        var id2 = id.Value;
                        var memberId = AppData.MemberID;
                        var loginToken = AppData.LoginToken;
                        var dataService = new Data3Service();
                        // The member id, token and version are read from AppData at the moment of
                        // the call, so they match the current login.
                        var result = await dataService.DelRecipientAsync(memberId, id2, loginToken,AppData.Version);
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                // OnNavigatedTo is async void, so this call returns at its first
                                // await and the reload finishes on its own, after this method's
                                // loading dialog has closed.
                                OnNavigatedTo(null);
                            }
                            else
                            {
                                // A code other than 0000 shows the server message and leaves the
                                // list as it was.
                                await DisplayAlertAsync("1",result.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("1","System Error");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlertAsync("1", ex.Message);
            }
        }

        /// <summary>
        /// Loads from DataService rather than Data3Service, and does not read bank_id, so BankID
        /// stays at its default in the order.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {
                    var dataService = new DataService();
                    // The server filters by AppData.PaymentType, and the same value is stamped on
                    // each item below instead of being read from the response.
                    var result = await dataService.LoadRecipientListAsync(AppData.PaymentType,AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var reocipientUsers = new List<RecipientUser>();
                            // Data that is not a JSON array leaves the current list untouched and
                            // shows no alert.
                            var array = result.data as JArray;
                            if (array != null)
                            {
                                foreach (var item in array)
                                {
                                    // A missing id makes the int cast throw, which sends the whole
                                    // load to the catch below; bank_id uses a nullable cast, so a
                                    // missing or null value gives null. A missing status gives
                                    // null, which Convert.ToInt32 turns into 0, so that recipient
                                    // is refused in ItemTapped.
                                    reocipientUsers.Add(new RecipientUser
                                    {
                                        id = (int) item["id"],
                                        BankID = (int?)item["bank_id"],
                                        BankAccount = item["bank_account"]?.ToString(),
                                        BankName = item["bank_name"]?.ToString(),
                                        RecipientName = item["name"]?.ToString(),
                                        login_token = item["login_token"]?.ToString(),
                                        Address = item["address"]?.ToString(),
                                        PaymentType = AppData.PaymentType,
                                        Phone =  item["phone"]?.ToString(),
                                        RecipientID = item["recipient_id"]?.ToString(),
                                        ResonItem = item["reson"]?.ToString(),
                                        Status = Convert.ToInt32(item["status"]),
                                        Location = item["location"]?.ToString()
                                    });
                                }
                                // Assigning a new collection instead of clearing the old one
                                // raises a single property change for the whole list.
                                RecipientUsers = new ObservableCollection<RecipientUser>(reocipientUsers);
                                if (reocipientUsers.Count == 0)
                                {
                                    await DisplayAlertAsync("1", "Please add recipient information");
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // On a failure code the previous list stays on screen.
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
                // Any exception from the load or the item loop ends here with its message, and
                // RecipientUsers keeps its earlier value.
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }

        /// <summary>
        /// The cast gives null when no Order parameter was passed.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // parameters must not be null here, since it is indexed directly.
            order = (Order)parameters["Order"];
        }
    }
}
