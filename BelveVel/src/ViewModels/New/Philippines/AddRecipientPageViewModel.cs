/*
 * Drives one form that either adds a recipient or edits a stored one, with the mode chosen once in
 * the constructor from AppData.From and kept in From. Mode 0 adds, modes 1 and 2 edit the
 * recipient of AppData.Order, and mode 3 adds or edits the recipient whose id is in
 * AppData.UpdateRecipientId. OnNavigatedTo loads the bank list and, in the edit modes, copies the
 * stored recipient into the bound fields. Add validates the input by payment type, sends it to
 * Data3Service or Data6Service depending on the mode, and navigates to a page that also depends on
 * the mode. The constructor consumes parts of AppData, so callers must set that state before this
 * page is built.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class AddRecipientPageViewModel : ViewModelBase
    {
        public AddRecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
            AddCommand = new DelegateCommand(Add);
            BackCommand = new DelegateCommand(OnBack);
            if (AppData.PaymentType == 2)
            {
                Label1 = true;
            }
            // For payment type 7, IsGcash is set and the phone field is hidden, because Add copies
            // the account number into the phone for that type.
            if (AppData.PaymentType == 7)
            {
                isGcash = true;
                isShowPhone = false;
            }
            // Only four relationship entries here, keys 122 to 125, with the entry for key 123 as
            // the default.
            List<string> list = new List<string>();
            list.Add(Language.GetString("122"));
            list.Add(Language.GetString("123"));
            list.Add(Language.GetString("124"));
            list.Add(Language.GetString("125"));
            ResonList = new ObservableCollection<string>(list.ToArray());
            ResonItem = Language.GetString("123");

            // From defaults to 0, meaning add. Each recognised AppData.From value is reset to an
            // empty string, so a later construction of this page falls back to adding unless the
            // caller sets the value again.
            From = 0;
            if (AppData.From == "FixName")
            {
                AppData.From = "";
                // FixName (mode 1) takes the order and clears AppData.Order. Update1 (mode 2)
                // leaves AppData.Order in place, because Add copies the saved recipient back into
                // it after a mode 2 update.
                order = AppData.Order;
                AppData.Order = null;
                From = 1;
            }
            else if(AppData.From == "Update1")
            {
                AppData.From = "";
                order = AppData.Order;
                From = 2;
            }else if(AppData.From == "UpdateRecipientFromMain")
            {
                // Mode 3 keeps no order and relies on AppData.UpdateRecipientId, which
                // OnNavigatedTo and Add both read later.
                AppData.From = "";
                From = 3;
            }
        }

        private async void OnBack()
        {
            // Back navigates to the recipient list by name in every mode, including the order edit
            // modes 1 and 2.
            await NavigationService.NavigateAsync("PHPRecipientPage");
        }

        /// <summary>
        /// Set only in the constructor. OnNavigatedTo and Add both branch on this value, so the
        /// recipient loaded into the form is the same one Add later updates.
        /// </summary>
        int From { get; set; }

        /// <summary>
        /// Fills BankList from Data3Service the same way OnNavigatedTo does, but into a local list,
        /// so bList, which is used to match the stored recipient's bank, is left unchanged. A null
        /// result or a code other than "0000" leaves BankList as it was.
        /// </summary>
        private async Task InitializeAsync()
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service service = new Data3Service();

                Result loginResult = await service.GetBankAsync();
                if (loginResult != null)
                {
                    if (loginResult.code == "0000")
                    {
                        JArray list = (JArray)loginResult.data;

                        List<PickerItem<int>> picksIems = new List<PickerItem<int>>();
                        if (list != null)
                        {

                            foreach (JObject obj in list)
                            {

                                // Each entry must be a JSON object with an integer "key" and a
                                // "value". A missing or non-numeric key, or a missing value,
                                // throws here.
                                picksIems.Add(new PickerItem<int> { Key = (int)obj["key"], Value = obj["value"].ToString() });
                            }
                        }

                        BankList = new ObservableCollection<PickerItem<int>>(picksIems);

                    }
                }

            }

        }

        /// <summary>
        /// Starts true so the phone field shows; only payment type 7 turns it off.
        /// </summary>
        private bool isShowPhone = true;

        private string recipientName;
        /// <summary>
        /// Holds the picked bank. Add reads its Value as the bank name and its Key as the bank id.
        /// </summary>
        private PickerItem<int> bank;
        private string bankName;
        private string text121 = Language.GetString("121");

        public string RecipientName
        {
            get => recipientName;
            set => SetProperty(ref recipientName, value);
        }

        private bool label1;

        public bool Label1
        {
            get => label1;
            set => SetProperty(ref label1, value);
        }
        private bool isGcash;

        public bool IsGcash
        {
            get => isGcash;
            set => SetProperty(ref isGcash, value);
        }

        public bool IsShowPhone
        {
            get => isShowPhone;
            set => SetProperty(ref isShowPhone, value);
        }

        private string recipientId;

        public string RecipientId
        {
            get => recipientId;
            set => SetProperty(ref recipientId, value);
        }

        private string recipientPhone;

        public string RecipientPhone
        {
            get => recipientPhone;
            set => SetProperty(ref recipientPhone, value);
        }

        private string firstName;

        public string FirstName
        {
            get => firstName;
            set => SetProperty(ref firstName, value);
        }
        private string midName;

        public string MidName
        {
            get => midName;
            set => SetProperty(ref midName, value);
        }

        private string lastName;

        public string LastName
        {
            get => lastName;
            set => SetProperty(ref lastName, value);
        }
        public string BankName
        {
            get => bankName;
            set => SetProperty(ref bankName, value);
        }
        private string bankNameItem;

        public string BankNameItem
        {
            get => bankNameItem;
            set => SetProperty(ref bankNameItem, value);
        }

        private string bankAccount;

        public string BankAccount
        {
            get => bankAccount;
            set => SetProperty(ref bankAccount, value);
        }
        private string address;

        public string Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }
        public PickerItem<int> Bank
        {
            get => bank;
            set => SetProperty(ref bank, value);
        }
        /// <summary>
        /// Starts empty and is replaced on each successful bank load in OnNavigatedTo.
        /// </summary>
        private List<PickerItem<int>> bList = new List<PickerItem<int>>();
        private ObservableCollection<PickerItem<int>> bankList;

        public ObservableCollection<PickerItem<int>> BankList
        {
            get => bankList;
            set => SetProperty(ref bankList, value);
        }
        private ObservableCollection<string> resonList;

        public ObservableCollection<string> ResonList
        {
            get => resonList;
            set => SetProperty(ref resonList, value);
        }

        public string Text121
        {
            get => text121;
            set => SetProperty(ref text121, value);
        }

        private string resonItem;

        public string ResonItem
        {
            get => resonItem;
            set => SetProperty(ref resonItem, value);
        }
        Order order { get; set; }

        public DelegateCommand AddCommand { get; }
        public DelegateCommand BackCommand { get; }

        public Task Initialization { get; private set; }

        private async void Add()
        {
            // These stay "" and null unless a bank is picked. The payment type 2 check below
            // relies on the empty name to ask for a bank.
            string bankName = "";
            int? bankId = null;

            // First and last name are required for every payment type and are checked before
            // anything else.
            if (string.IsNullOrEmpty(FirstName))
            {
                await DialogService.DisplayAlertAsync("Warning", "Please input the First Name", "Ok");
                return;
            }
            if (string.IsNullOrEmpty(LastName))
            {
                await DialogService.DisplayAlertAsync("Warning", "Please input the Last Name", "Ok");
                return;
            }

            if (Bank != null)
            {
                bankName = Bank.Value;

                bankId = Bank.Key;
            }

            // The middle name is added only when non-empty. So "Ana", null, "Cruz" gives "Ana
            // Cruz", and "Ana", "Reyes", "Cruz" gives "Ana Reyes Cruz".
            string name = FirstName + " ";
            if (!string.IsNullOrEmpty(MidName))
            {
                name += MidName + " ";
            }
            name += LastName;
            // Built from the current fields before the per-type checks, which only decide whether
            // it is sent. From is copied in so the request carries the mode.
            RecipientUser ruser = new RecipientUser()
            {
                BankName = bankName,
                RecipientName = name,
                FirstName = FirstName,
                LastName = LastName,
                MidName = MidName,
                PaymentType = AppData.PaymentType,
                BankAccount = BankAccount,
                login_token = AppData.LoginToken,
                ResonItem = ResonItem,
                Address = Address,
                Phone = RecipientPhone,
                RecipientID = RecipientId,
                BankID = bankId,
                From = From
            };
            // For payment type 7 the entered account number replaces RecipientPhone as the phone,
            // since the phone field is hidden for that type.
            if (AppData.PaymentType == 7)
            {
                ruser.Phone = BankAccount;
            }


            // Applies to every payment type. It fails only when ResonItem has been emptied, for
            // example by loading a stored recipient that has no "reson" value.
            if (string.IsNullOrEmpty(ResonItem))
            {
                await DialogService.DisplayAlertAsync("Warning", "Please input the relationship with member", "Ok");
                return;
            }

            // Per-type checks each stop at the first failure. Type 1 needs a phone, an address and
            // a recipient ID. Type 2 needs a bank, an account, a recipient ID, a phone and an
            // address. Type 3 needs only an address, types 4 to 6 only an account, and type 7 an
            // account, an address and a recipient ID. Any other payment type needs only the names
            // and the relationship.
            if (AppData.PaymentType == 1)
            {
                int t = 0;
                // The phone is rejected only when it neither parses as an int nor is longer than
                // 10 characters. "0917123456" parses and passes, and "09171234567" fails to parse
                // but has 11 characters and passes. "abc", "" and null are all rejected.
                if (!int.TryParse(RecipientPhone, out t) && (RecipientPhone == null || RecipientPhone.Length <= 10))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please enter the correct Phone", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(Address))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the address", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(RecipientId))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the Recipient Id", "Ok");
                    return;
                }
            }
            if (AppData.PaymentType == 2)
            {
                if (string.IsNullOrEmpty(bankName))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please select the Bank", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(BankAccount))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the BankAccount", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(RecipientId))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the Recipient ID", "Ok");
                    return;
                }
                int t = 0;
                // Same phone rule as payment type 1.
                if (!int.TryParse(RecipientPhone, out t) && (RecipientPhone == null || RecipientPhone.Length <= 10))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please enter the correct Phone", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(Address))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the address", "Ok");
                    return;
                }

            }
            if (AppData.PaymentType == 3)
            {
                if (string.IsNullOrEmpty(Address))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the address", "Ok");
                    return;
                }

            }
            if (AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6)
            {
                if (string.IsNullOrEmpty(BankAccount))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the BankAccount", "Ok");
                    return;
                }

            }
            if (AppData.PaymentType == 7)
            {
                if (string.IsNullOrEmpty(LastName))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the Last Name", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(FirstName))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the First Name", "Ok");
                    return;
                }

                if (string.IsNullOrEmpty(BankAccount))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the Account No.", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(Address))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the address", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(RecipientId))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the Recipient Id", "Ok");
                    return;
                }
            }

            try
            {
                // One loading indicator covers the whole server exchange for every mode and is
                // dismissed when the block ends, also on an exception.
                using (UserDialogs.Instance.Loading("新增中...."))
                {
                    // Mode 0 only adds, and success returns toward the recipient list.
                    if (From == 0)
                    {
                        Data3Service service = new Data3Service();
                        Result loginResult = await service.AddRecipient3Async(ruser);
                        if (loginResult != null)
                        {
                            if (loginResult.code == "0000")
                            {
                                // iOS 12 navigates by relative name, other iOS versions by an
                                // absolute path, which in Prism resets the navigation stack, and
                                // other platforms go back one page.
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        await NavigationService.NavigateAsync("PHPRecipientPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/PHPRecipientPage");
                                    }
                                }
                                else
                                {
                                    await NavigationService.GoBackAsync();
                                }
                            }
                            else
                            {
                                // Failures show the server's message, or "System Error" when no
                                // result came back at all.
                                await DisplayAlertAsync("2", loginResult.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("2", "System Error");
                        }

                    }
                    else if (From == 1)
                    {
                        // Mode 1 updates the recipient tied to the order taken in the constructor
                        // and also sends that order's id. If AppData.Order was null when the page
                        // was built, order is null, and this throws into the catch below.
                        ruser.OrderId = order.id;
                        ruser.id = order.RecipientId;
                        Data6Service service = new Data6Service();
                        Result loginResult = await service.UpdateRecipient3Async(ruser);
                        if (loginResult != null)
                        {
                            if (loginResult.code == "0000")
                            {
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    if (DeviceInfo.Version.Major == 12)
                                    {
                                        // After a mode 1 update, iOS goes to the order list page
                                        // rather than the recipient list.
                                        await NavigationService.NavigateAsync("PHPOrderListPage");
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("/PHPOrderListPage");
                                    }
                                }
                                else
                                {
                                    await NavigationService.GoBackAsync();
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("2", loginResult.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("2", "System Error");
                        }
                    }
                    else if (From == 2)
                    {
                        // Mode 2 sends only the recipient id from the order, with no order id.
                        ruser.id = order.RecipientId;
                        Data6Service service = new Data6Service();
                        Result loginResult = await service.UpdateRecipient3Async(ruser);
                        if (loginResult != null)
                        {
                            if (loginResult.code == "0000")
                            {
                                // After a successful mode 2 update, the sent values and the
                                // current payment settings from AppData are copied into the shared
                                // order so the order page shows them. If AppData.Order was cleared
                                // meanwhile, only the server's message is shown and the page
                                // stays.
                                if (AppData.Order != null)
                                {
                                    AppData.Order.BankAccount = ruser.BankAccount;
                                    AppData.Order.BankName = ruser.BankName;
                                    AppData.Order.BankID = ruser.BankID;
                                    AppData.Order.RecipientName = ruser.RecipientName;
                                    AppData.Order.RecipientID = ruser.RecipientID;
                                    AppData.Order.RecipientPhone = ruser.Phone;
                                    AppData.Order.Address = ruser.Address;
                                    AppData.Order.Reson = ruser.ResonItem;
                                    AppData.Order.Location = ruser.Location;
                                    AppData.Order.PaymentMode = AppData.PaymentMode;
                                    AppData.Order.PaymentType = AppData.PaymentType;
                                    AppData.Order.PaymentLevel1 = AppData.PaymentLevel1;
                                    AppData.Order.PaymentLevel2 = AppData.PaymentLevel2;


                                    // Unlike the other modes, every platform navigates forward to
                                    // the order page here; Android does not go back.
                                    if (Device.RuntimePlatform == "iOS")
                                    {
                                        if (DeviceInfo.Version.Major == 12)
                                        {
                                            await NavigationService.NavigateAsync("PHPOrderPage");
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/PHPOrderPage");
                                        }
                                    }
                                    else
                                    {
                                        await NavigationService.NavigateAsync("PHPOrderPage");
                                    }
                                }
                                else
                                {
                                    await DisplayAlertAsync("2", loginResult.message);
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("2", loginResult.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("2", "System Error");
                        }
                    }
                    else if (From == 3)
                    {
                        // From 3 adds a new recipient when UpdateRecipientId is 0, and otherwise
                        // updates the stored recipient with that id.
                        {
                            Result loginResult;
                            if (AppData.UpdateRecipientId == 0)
                            {
                                loginResult = await new Data3Service().AddRecipient3Async(ruser);
                            }
                            else
                            {
                                ruser.id = AppData.UpdateRecipientId;
                                loginResult = await new Data6Service().UpdateRecipient3Async(ruser);
                            }
                            if (loginResult != null)
                            {
                                if (loginResult.code == "0000")
                                {
                                    // Clearing the id after success means the next mode 3 visit
                                    // adds a new recipient unless the caller sets an id again.
                                    AppData.UpdateRecipientId = 0;

                                    if (Device.RuntimePlatform == "iOS")
                                    {
                                        if (DeviceInfo.Version.Major == 12)
                                        {
                                            await NavigationService.NavigateAsync("PHPRecipientPage");
                                        }
                                        else
                                        {
                                            await NavigationService.NavigateAsync("/PHPRecipientPage");
                                        }
                                    }
                                    else
                                    {
                                        await NavigationService.GoBackAsync();
                                    }
                                }
                                else
                                {
                                    await DisplayAlertAsync("2", loginResult.message);
                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("2", "System Error");
                            }

                        }
                    }



                }
            }
            catch (Exception ex)
            {
                // Any exception ends here and its message is shown through ErrorNotice, including
                // a null order in modes 1 and 2 or a failed service call.
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
        /// <summary>
        /// Runs on each navigation to the page. It first loads the bank list, then in modes 1 to 3
        /// loads the stored recipient into the form. Banks must come first because the stored bank
        /// is matched by id against bList.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service service = new Data3Service();

                Result loginResult = await service.GetBankAsync();
                if (loginResult != null)
                {
                    // A null result or a code other than "0000" leaves both BankList and bList as
                    // they were.
                    if (loginResult.code == "0000")
                    {
                        JArray list = (JArray)loginResult.data;

                        // bList is stored as a field so the stored recipient's bank can be looked
                        // up in it below. If the bank call fails, bList stays empty for the first
                        // visit, and that lookup finds no bank.
                        bList = new List<PickerItem<int>>();
                        if (list != null)
                        {

                            foreach (JObject obj in list)
                            {

                                bList.Add(new PickerItem<int> { Key = (int)obj["key"], Value = obj["value"].ToString() });
                            }
                        }
                        BankList = new ObservableCollection<PickerItem<int>>(bList);
                    }
                }
                if (From == 1 || From == 2)
                {
                    Data6Service service1 = new Data6Service();

                    // Modes 1 and 2 load the recipient by the order's RecipientId. A null order
                    // throws here and is reported through the catch.
                    Result loginResult1 = await service1.LoadRecipient3Async(order.RecipientId);
                    if (loginResult1 != null)
                    {
                        if (loginResult1.code == "0000")
                        {
                            // If data is not a JSON object, obj is null and the first indexer
                            // throws; the catch below reports it.
                            JObject obj = loginResult1.data as JObject;
                            // id and bank_id use explicit int casts, which throw when the value is
                            // missing or not a number. status goes through Convert.ToInt32, which
                            // gives 0 for a missing value, and missing text fields become null.
                            RecipientUser ruser = new RecipientUser()
                            {
                                FirstName = obj["first_name"]?.ToString(),
                                MidName = obj["mid_name"]?.ToString(),
                                LastName = obj["last_name"]?.ToString(),
                                id = (int)obj["id"],
                                BankID = (int)obj["bank_id"],
                                BankAccount = obj["bank_account"]?.ToString(),
                                BankName = obj["bank_name"]?.ToString(),
                                RecipientName = obj["name"]?.ToString(),
                                Location = obj["location"]?.ToString(),
                                Address = obj["address"]?.ToString(),
                                Phone = obj["phone"]?.ToString(),
                                RecipientID = obj["recipient_id"]?.ToString(),
                                Status = Convert.ToInt32(obj["status"]),
                                ResonItem = obj["reson"]?.ToString()
                            };

                            // Only the fields the form shows are copied. The stored id, bank name,
                            // display name, location and status are read but not kept.
                            ResonItem = ruser.ResonItem;
                            FirstName = ruser.FirstName;
                            MidName = ruser.MidName;
                            LastName = ruser.LastName;
                            RecipientPhone = ruser.Phone;
                            Address = ruser.Address;
                            RecipientId = ruser.RecipientID;

                            // The bank is matched by id in bList, and no match gives null. Bank
                            // then stays unselected, and for payment type 2 Add asks the user to
                            // select one.
                            Bank = bList.Where(w => w.Key == ruser.BankID).DefaultIfEmpty().FirstOrDefault();

                            BankAccount = ruser.BankAccount;
                        }

                    }
                }
                else if (From == 3)
                {

                    Data6Service service1 = new Data6Service();

                    // Mode 3 loads by AppData.UpdateRecipientId without first checking for 0, the
                    // value Add treats as a new recipient.
                    Result loginResult1 = await service1.LoadRecipient3Async(AppData.UpdateRecipientId);
                    if (loginResult1 != null)
                    {
                        if (loginResult1.code == "0000")
                        {
                            JObject obj = loginResult1.data as JObject;
                            RecipientUser ruser = new RecipientUser()
                            {
                                FirstName = obj["first_name"]?.ToString(),
                                MidName = obj["mid_name"]?.ToString(),
                                LastName = obj["last_name"]?.ToString(),
                                id = (int)obj["id"],
                                BankID = (int)obj["bank_id"],
                                BankAccount = obj["bank_account"]?.ToString(),
                                BankName = obj["bank_name"]?.ToString(),
                                RecipientName = obj["name"]?.ToString(),
                                Location = obj["location"]?.ToString(),
                                Address = obj["address"]?.ToString(),
                                Phone = obj["phone"]?.ToString(),
                                RecipientID = obj["recipient_id"]?.ToString(),
                                Status = Convert.ToInt32(obj["status"]),
                                ResonItem = obj["reson"]?.ToString()
                            };

                            // Same copying and bank matching as in modes 1 and 2.
                            ResonItem = ruser.ResonItem;
                            FirstName = ruser.FirstName;
                            MidName = ruser.MidName;
                            LastName = ruser.LastName;
                            RecipientPhone = ruser.Phone;
                            Address = ruser.Address;
                            RecipientId = ruser.RecipientID;

                            Bank = bList.Where(w => w.Key == ruser.BankID).DefaultIfEmpty().FirstOrDefault();

                            BankAccount = ruser.BankAccount;
                        }

                    }

                }
                if (From == 2)
                {

                    // In mode 2 this prompt appears after every load that reaches this point, even
                    // when the recipient load returned an error code.
                    await DisplayAlertAsync("1", "Please re-enter& confirm the recipient name again, and then please press 'send' buttom.", "ok");

                }
            }
            }
            catch (Exception ex)
            {
                // Parsing errors and service exceptions from either load end here, and any bank
                // list already loaded stays in place.
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }

        }
    }
}
