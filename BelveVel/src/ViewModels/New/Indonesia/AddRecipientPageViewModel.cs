/*
 * Collects a recipient's name, bank, account number and relationship, then creates a new recipient
 * or updates an existing one on the server. The constructor reads the shared AppData.From marker
 * to choose a mode (0 to 3), clears the marker, and in modes 1 and 2 keeps the order from
 * AppData.Order. In mode 1, OnNavigatedTo prefills the form from the server. The Add command
 * builds a RecipientUser from the bound fields and sends it to the create or update service for
 * the current mode. On success it goes back, or in modes 2 and 3 copies the recipient into
 * AppData.Order and moves on to another page.
 */
using DryIoc;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class AddRecipientPageViewModel : ViewModelBase
    {
        private string recipientName;

        /// <summary>
        /// Filled from the language table when the view model is built; a later set through Text121
        /// replaces it and notifies the view.
        /// </summary>
        private string text121 = Models.Language.GetString("121");

        /// <summary>
        /// Mode fixed by the constructor: 0 adds a new recipient, 1 to 3 come from the AppData.From
        /// marker. Add and OnNavigatedTo both branch on it.
        /// </summary>
        private int From { get; set; }
        /// <summary>
        /// Order taken from AppData.Order in modes 1 and 2; its id and RecipientId feed the update
        /// request. Modes 0 and 3 never set it.
        /// </summary>
        private Order order { get; set; }

        public string RecipientName
        {
            get { return recipientName; }
            set { SetProperty(ref recipientName, value); }
        }
        private string bankAccount;

        public string BankAccount
        {
            get { return bankAccount; }
            set { SetProperty(ref bankAccount, value); }
        }
        /// <summary>
        /// Selected bank name. Add copies this field straight into RecipientUser.BankName.
        /// </summary>
        private string bankNameItem;

        List<PickerItem<int>> bList;

        public string BankNameItem
        {
            get { return bankNameItem; }
            set { SetProperty(ref bankNameItem, value); }
        }
        /// <summary>
        /// Relationship choice. Add stops with a warning while it is null or empty.
        /// </summary>
        private string resonItem;

        public string ResonItem
        {
            get { return resonItem; }
            set { SetProperty(ref resonItem, value); }
        }
        private ObservableCollection<string> bankList;

        public ObservableCollection<string> BankList
        {
            get { return bankList; }
            set { SetProperty(ref bankList, value); }
        }

        private ObservableCollection<string> resonList;

        public ObservableCollection<string> ResonList
        {
            get { return resonList; }
            set { SetProperty(ref resonList, value); }
        }
        public string Text121
        {
            get { return text121; }
            set { SetProperty(ref text121, value); }
        }

        public DelegateCommand AddCommand { get; }

        public DelegateCommand BackCommand { get; set; }

        public AddRecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {

            AddCommand = new DelegateCommand(Add);
            // The ObservableCollection constructor copies the items, so later changes to
            // AppData.Banks do not reach this list.
            BankList = new ObservableCollection<string>(AppData.Banks);

            // Builds the four localized relationship options. The second one is preselected below,
            // so Add's empty check passes unless the view clears the choice.
            var temp = new List<string>();
            temp.Add(Models.Language.GetString("122"));
            temp.Add(Models.Language.GetString("123"));
            temp.Add(Models.Language.GetString("124"));
            temp.Add(Models.Language.GetString("125"));
            this.ResonList = new ObservableCollection<string>(temp.ToArray());
            this.ResonItem = Models.Language.GetString("123");
            this.BackCommand = new DelegateCommand(OnBack);

            // Each matched branch sets AppData.From to "", so the marker is used only once. An
            // unknown or empty marker leaves mode 0, which means add a new recipient.
            From = 0;
            if (AppData.From == "FixName")
            {
                AppData.From = "";
                // Mode 1 takes the order and clears AppData.Order. Mode 2 below leaves
                // AppData.Order in place, because Add later writes the updated recipient back into
                // it.
                this.order = AppData.Order;
                AppData.Order = null;
                this.From = 1;
            }
            else if (AppData.From == "Update1")
            {
                AppData.From = "";
                this.order = AppData.Order;
                this.From = 2;
            }
            else if (AppData.From == "UpdateRecipientFromMain")
            {
                AppData.From = "";
                // Mode 3 has no order; Add chooses between create and update from
                // AppData.UpdateRecipientId.
                this.From = 3;
            }
        }
        private async void OnBack()
        {
            // Pushes IDRRecipientPage onto the stack instead of popping this page.
            await NavigationService.NavigateAsync("IDRRecipientPage");
        }

        /// <summary>
        /// Each branch treats code "0000" as success. A non-null result with another code shows the
        /// server message, and a null result shows a generic error. Any exception in any branch
        /// goes to ErrorNotice instead.
        /// </summary>
        private async void Add()
        {
            // Blocks the request until a relationship is chosen.
            if (string.IsNullOrEmpty(ResonItem))
            {
                await DisplayAlertAsync(Language.Warning, "Silahkan untuk pilih hubungan dengan nama penerima");
                return;
            }

            // The mode travels with the request in From. The fields the form does not fill
            // (BankID, RecipientID, Phone, Address, Location) keep the defaults RecipientUser
            // gives them.
            var recipientUser = new RecipientUser
            {
                BankName = this.bankNameItem,
                RecipientName = this.RecipientName,
                BankAccount = this.BankAccount,
                login_token = AppData.LoginToken,
                ResonItem = this.ResonItem,
                From = From
            };

            try
            {
                // The loading indicator is disposed when the using block ends, including when an
                // exception leaves it.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("新增中...."))
                {

                    // These are separate if statements, but From holds a single value, so at most
                    // one branch runs.
                    if (From == 0)
                    {
                        var dataService = new DataService();
                        var result2 = await dataService.AddRecipientAsync(recipientUser);
                        if (result2 != null)
                        {
                            if (result2.code == "0000")
                            {
                                await this.NavigationService.GoBackAsync();
                            }
                            else
                                await DisplayAlertAsync("Gagal", result2.message);
                        }
                        else
                            await DisplayAlertAsync("Gagal", "System Error");

                    }

                    if (From == 1)
                    {
                        // Mode 1 links the update to the order through OrderId and targets the
                        // order's recipient by id.
                        recipientUser.OrderId = order.id;
                        recipientUser.id = order.RecipientId;

                        var dataService = new Service.Data6Service();
                        var result2 = await dataService.UpdateRecipient1Async(recipientUser);
                        if (result2 != null)
                        {
                            if (result2.code == "0000")
                            {
                                await this.NavigationService.GoBackAsync();
                            }
                            else
                                await DisplayAlertAsync("Gagal", result2.message);
                        }
                        else
                            await DisplayAlertAsync("Gagal", "System Error");
                    }

                    if (From == 2)
                    {
                        // Mode 2 sets only the recipient id; OrderId stays at its default.
                        recipientUser.id = order.RecipientId;
                        var dataService = new Service.Data6Service();
                        var result2 = await dataService.UpdateRecipient1Async(recipientUser);
                        if (result2 != null)
                        {
                            if (result2.code == "0000")
                            {
                                // Copies the sent recipient fields and the current AppData payment
                                // settings into the shared order, then opens the order page. The
                                // unfilled fields are copied as they stand in recipientUser.
                                if (AppData.Order != null)
                                {
                                    AppData.Order.BankAccount = recipientUser.BankAccount;
                                    AppData.Order.BankName = recipientUser.BankName;
                                    AppData.Order.BankID = recipientUser.BankID;
                                    AppData.Order.RecipientName = recipientUser.RecipientName;
                                    AppData.Order.RecipientID = recipientUser.RecipientID;
                                    AppData.Order.RecipientPhone = recipientUser.Phone;
                                    AppData.Order.Address = recipientUser.Address;
                                    AppData.Order.Reson = recipientUser.ResonItem;
                                    AppData.Order.Location = recipientUser.Location;
                                    AppData.Order.PaymentMode = AppData.PaymentMode;
                                    AppData.Order.PaymentType = AppData.PaymentType;
                                    AppData.Order.PaymentLevel1 = AppData.PaymentLevel1;
                                    AppData.Order.PaymentLevel2 = AppData.PaymentLevel2;
                                    // On iOS 12 the page is pushed by relative name. Other iOS
                                    // versions use the absolute "/IDROrderPage", which in Prism
                                    // replaces the navigation stack. Other platforms push by
                                    // relative name.
                                    if (Device.RuntimePlatform == "iOS")
                                    {
                                        if (DeviceInfo.Version.Major == 12)
                                        {
                                            await NavigationService.NavigateAsync("IDROrderPage");
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/IDROrderPage");
                                        }
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("IDROrderPage");
                                    }
                                }
                                else
                                    await DisplayAlertAsync("Gagal", result2.message);
                            }
                            else
                                await DisplayAlertAsync("Gagal", result2.message);
                        }
                        else
                            await DisplayAlertAsync("Gagal", "System Error ");

                    }

                    if (From == 3)
                    {
                        // An UpdateRecipientId of 0 makes mode 3 create a recipient. Any other
                        // value updates the recipient with that id.
                        if (AppData.UpdateRecipientId == 0)
                        {
                            var dataService = new DataService();
                            var result2 = await dataService.AddRecipientAsync(recipientUser);
                            if (result2 != null)
                            {
                                if (result2.code == "0000")
                                {
                                    await this.NavigationService.GoBackAsync();
                                }
                                else
                                    await DisplayAlertAsync("Gagal", result2.message);
                            }
                            else
                                await DisplayAlertAsync("Gagal", "System Error ");
                        }
                        else
                        {
                            // OrderId is set to null so this update is not linked to any order.
                            recipientUser.OrderId = null;
                            recipientUser.id = AppData.UpdateRecipientId;
                            var dataService = new Service.Data6Service();
                            var result2 = await dataService.UpdateRecipient1Async(recipientUser);
                            if (result2 != null)
                            {
                                if (result2.code == "0000")
                                {
                                    if (AppData.Order != null)
                                    {
                                        AppData.Order.BankAccount = recipientUser.BankAccount;
                                        AppData.Order.BankName = recipientUser.BankName;
                                        AppData.Order.BankID = recipientUser.BankID;
                                        AppData.Order.RecipientName = recipientUser.RecipientName;
                                        AppData.Order.RecipientID = recipientUser.RecipientID;
                                        AppData.Order.RecipientPhone = recipientUser.Phone;
                                        AppData.Order.Address = recipientUser.Address;
                                        AppData.Order.Reson = recipientUser.ResonItem;
                                        AppData.Order.Location = recipientUser.Location;
                                        AppData.Order.PaymentMode = AppData.PaymentMode;
                                        AppData.Order.PaymentType = AppData.PaymentType;
                                        AppData.Order.PaymentLevel1 = AppData.PaymentLevel1;
                                        AppData.Order.PaymentLevel2 = AppData.PaymentLevel2;
                                        // Reset to 0 after a successful update, so the next mode-3
                                        // entry creates a recipient unless the id is set again.
                                        AppData.UpdateRecipientId = 0;
                                        await DisplayAlertAsync("1", "203");
                                        await NavigationService.NavigateAsync("IDRMainPage");
                                    }
                                    else
                                        await DisplayAlertAsync("Gagal", result2.message);
                                }
                                else
                                    await DisplayAlertAsync("Gagal", result2.message);
                            }
                            else
                                await DisplayAlertAsync("Gagal", "System Error ");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Gagal", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Only mode 1 loads data. It fetches the order's recipient and copies the relationship,
        /// name, bank name and account into the bound properties. A null result or a code other
        /// than "0000" leaves the form unchanged and shows no message.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                if (From == 1)
                {
                    var dataService2 = new Service.Data6Service();
                    var result3 = await dataService2.LoadRecipient2Async(order.RecipientId);
                    if (result3 != null)
                    {
                        if (result3.code == "0000")
                        {
                            // If data is not a JObject, jobject is null and the first indexer
                            // access throws; the catch reports it.
                            var jobject = result3.data as JObject;
                            // The explicit casts of id and bank_id throw if those fields are
                            // missing; the catch below reports it.
                            var recipient = new RecipientUser
                            {
                                id = (int)jobject["id"],
                                BankID = (int)jobject["bank_id"],
                                BankAccount = jobject["bank_account"]?.ToString(),
                                BankName = jobject["bank_name"]?.ToString(),
                                RecipientName = jobject["name"]?.ToString(),
                                Location = jobject["location"]?.ToString(),
                                Address = jobject["address"]?.ToString(),
                                Phone = jobject["phone"]?.ToString(),
                                RecipientID = jobject["recipient_id"]?.ToString(),
                                Status = Convert.ToInt32(jobject["status"]),
                                ResonItem = jobject["reson"]?.ToString()
                            };

                            // Replaces the preselected default relationship with the stored one.
                            // The other parsed fields stay in the local object only.
                            ResonItem = recipient.ResonItem;

                            RecipientName = recipient.RecipientName;
                            BankNameItem = recipient.BankName;
                            BankAccount = recipient.BankAccount;

                        }
                    }
                }
            }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Gagal", ex.Message, NavigationService);
            }
        }

    }
}
