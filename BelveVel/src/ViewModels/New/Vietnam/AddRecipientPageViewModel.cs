/*
 * Collects a transfer recipient's details, checks them against the rules for the current
 * AppData.PaymentType, and then adds a new recipient or updates a stored one through Data3Service
 * and Data6Service. The constructor picks which Label flags are on for the payment type. It also
 * turns the one-shot AppData.From value into the private From mode, clearing the shared value as
 * it reads it. OnNavigatedTo first fills bList and BankList, then, in modes 1 and 3, loads a
 * stored recipient and prefills the fields, matching its bank against bList. Add runs the checks
 * and builds a RecipientUser. For payment type 2 it first asks the server to verify the account
 * and shows the result for confirmation, then adds or updates according to From.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Acr.UserDialogs;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using BelveVel.Models;
using BelveVel.ViewModels;
using BelveVel.Service;
using System.Text;
using System.Linq;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class AddRecipientPageViewModel : ViewModelBase
    {
        public string RecipientName
        {
            get { return recipientName; }
            set { SetProperty(ref recipientName, value); }
        }
        string recipientName;

        /// <summary>
        /// Mode fixed once in the constructor and read by both Add and OnNavigatedTo. 0 always
        /// calls AddRecipient2Async. 1 and 2 update the recipient attached to order. 3 adds when
        /// AppData.UpdateRecipientId is 0 and otherwise updates that id.
        /// </summary>
        int From { get; set; } = 0;


        /// <summary>
        /// Label1 to Label7 are flags that only Bind1, Bind2, Bind3 and Clear set. Because Clear
        /// runs first in each Bind method, only the chosen payment type's flags end up true.
        /// </summary>
        public bool Label1
        {
            get { return label1; }
            set { SetProperty(ref label1, value); }
        }
        bool label1;

        public string RecipientId
        {
            get { return recipientId; }
            set { SetProperty(ref recipientId, value); }
        }
        string recipientId;

        public bool Label2
        {
            get { return label2; }
            set { SetProperty(ref label2, value); }
        }
        bool label2;
        public string RecipientPhone
        {
            get { return recipientPhone; }
            set { SetProperty(ref recipientPhone, value); }
        }
        string recipientPhone;

        public bool Label3
        {
            get { return label3; }
            set { SetProperty(ref label3, value); }
        }
        bool label3;

        public string BankName
        {
            get { return bankName; }
            set { SetProperty(ref bankName, value); }
        }
        string bankName;

        public string BankNameItem
        {
            get { return bankNameItem; }
            set { SetProperty(ref bankNameItem, value); }
        }
        string bankNameItem;

        public bool Label4
        {
            get { return label4; }
            set { SetProperty(ref label4, value); }
        }
        bool label4;

        public string BankAccount
        {
            get { return bankAccount; }
            set { SetProperty(ref bankAccount, value); }
        }
        string bankAccount;

        public bool Label5
        {
            get { return label5; }
            set { SetProperty(ref label5, value); }
        }
        bool label5;

        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }
        string address;

        public bool Label6
        {
            get { return label6; }
            set { SetProperty(ref label6, value); }
        }
        bool label6;

        public bool Label7
        {
            get { return label7; }
            set { SetProperty(ref label7, value); }
        }
        bool label7;

        /// <summary>
        /// Selected picker entry; Add sends its Value as the bank name and its Key as the bank id,
        /// and OnNavigatedTo sets it by matching a loaded recipient's bank id.
        /// </summary>
        Models.PickerItem<int> bank;
        public Models.PickerItem<int> Bank
        {
            get { return bank; }
            set { SetProperty(ref bank, value); }
        }

        /// <summary>
        /// Plain list behind BankList, kept so OnNavigatedTo can look up Bank by key; it stays null
        /// until banks load, which the ?. at each lookup allows for.
        /// </summary>
        List<Models.PickerItem<int>> bList;
        public ObservableCollection<Models.PickerItem<int>> BankList
        {
            get { return bankList; }
            set { SetProperty(ref bankList, value); }
        }
        ObservableCollection<Models.PickerItem<int>> bankList;


        /// <summary>
        /// Relationship options offered to the user; Add refuses to continue while ResonItem is
        /// null or empty.
        /// </summary>
        public ObservableCollection<string> ResonList
        {
            get { return resonList; }
            set { SetProperty(ref resonList, value); }
        }
        ObservableCollection<string> resonList;

            

        public string Text121 { get => text121; set => SetProperty(ref text121, value); }

        /// <summary>
        /// Read from the language table once, when the view model is created.
        /// </summary>
        string text121 = Models.Language.GetString("121");

        public string ResonItem
        {
            get { return resonItem; }
            set { SetProperty(ref resonItem, value); }
        }
        string resonItem;

        public DelegateCommand AddCommand { get; }

        public DelegateCommand WebCommand { get; }

        public DelegateCommand BackCommand { get; set; }

        /// <summary>
        /// Order whose recipient is being changed; only modes 1 and 2 set it, and the update
        /// branches of Add read its id and RecipientId, while mode 1 also reads it in
        /// OnNavigatedTo.
        /// </summary>
        Models.Order order { get; set; } = null;

        public AddRecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";

            AddCommand = new DelegateCommand(Add);

            WebCommand = new DelegateCommand(Web);

            // Only PaymentType 1, 2 or 3 selects a field set; any other value leaves every Label
            // flag at false, and Add then skips all type-specific checks.
            if (AppData.PaymentType == 1)
            {
                Bind1();
            }
            if (AppData.PaymentType == 2)
            {
                Bind2();
            }
            if (AppData.PaymentType == 3)
            {
                Bind3();
            }

            // The four options are added in a fixed order from language keys, and ResonItem
            // defaults to the second, so the relationship check in Add passes unless the user
            // clears the choice.
            var list = new List<string>();
            list.Add(Models.Language.GetString("122"));
            list.Add(Models.Language.GetString("123"));
            list.Add(Models.Language.GetString("124"));
            list.Add(Models.Language.GetString("125"));
            ResonList = new ObservableCollection<string>(list.ToArray());

            ResonItem = Models.Language.GetString("123");

            BackCommand = new DelegateCommand(OnBack);

            // AppData.From is consumed here: each recognised value is reset to an empty string, so
            // a later visit with no new value falls back to mode 0. For example, "FixName" gives
            // From 1 and moves the order out of AppData.Order, nulling the shared copy, while
            // "Update1" gives From 2 but leaves AppData.Order in place.
            From = 0;
            if (AppData.From == "FixName")
            {
                AppData.From = "";
                order = AppData.Order;
                AppData.Order = null;
                From = 1;
            }

            if (AppData.From == "Update1")
            {
                AppData.From = "";
                order = AppData.Order;
                From = 2;
            }

            if (AppData.From == "UpdateRecipientFromMain")
            {
                AppData.From = "";
                From = 3;
            }


        }


        async void OnBack()
        {
            // Goes forward to VNDRecipientPage by name rather than popping this page off the
            // navigation stack.
            await NavigationService.NavigateAsync("VNDRecipientPage");
        }
        /// <summary>
        /// Field set for payment type 1; Add requires name, id number and bank for this type.
        /// </summary>
        void Bind1()
        {
            Clear();
            Label1 = true;
            Label2 = true;
            Label3 = true;
            Label4 = true;

        }

        /// <summary>
        /// Field set for payment type 2; Add requires name, bank and bank account for this type.
        /// </summary>
        void Bind2()
        {
            Clear();
            Label1 = true;

            Label3 = true;
            Label4 = true;
            Label5 = true;
        }

        /// <summary>
        /// Field set for payment type 3; Add requires name, id number and address for this type,
        /// and no bank.
        /// </summary>
        void Bind3()
        {
            Clear();

            Label1 = true;
            Label2 = true;
            Label3 = true;
            Label6 = true;
            Label7 = true;
        }

        /// <summary>
        /// Resets all seven flags so each Bind method starts from all false and only its own flags
        /// end up set.
        /// </summary>
        void Clear()
        {
            Label1 = false;
            Label2 = false;
            Label3 = false;
            Label4 = false;
            Label5 = false;
            Label6 = false;
            Label7 = false;
        }

        /// <summary>
        /// Checks run in a fixed order: relationship first, then the payment type's own fields,
        /// then a non-empty phone. The first failure shows an alert and returns, so nothing is
        /// sent. Only after every check passes is the RecipientUser built and sent, carrying the
        /// login token and the From mode.
        /// </summary>
        async void Add()
        {
            // With no bank selected, lbankName stays empty and lbankId stays null; types 1 and 2
            // reject that below, and type 3 sends them unchanged.
            string lbankName = "";
            int? lbankId = null;
            if (Bank != null)
            {
                lbankName = Bank.Value;
                lbankId = Bank.Key;
            }

            // Reads the backing field, which always holds the same value as ResonItem.
            if (string.IsNullOrEmpty(resonItem))
            {
                await DisplayAlertAsync("1", "Chọn quan hệ với người nhận");
                return;
            }

            if (AppData.PaymentType == 1)
            {
                if (string.IsNullOrEmpty(RecipientName))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Tên người nhận");
                    return;
                }


                if (string.IsNullOrEmpty(RecipientId))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Số Chứng minh nhân dân");
                    return;
                }
                if (!int.TryParse(RecipientPhone, out _) && RecipientPhone != null && RecipientPhone.Length <= 10)
                {
                    await DialogService.DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác.", "Ok");
                    return;
                }

                if (string.IsNullOrEmpty(lbankName))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng chọn Ngân hàng");
                    return;
                }
            }

            if (AppData.PaymentType == 2)
            {
                if (string.IsNullOrEmpty(RecipientName))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Tên người nhận");
                    return;
                }
                if (!int.TryParse(RecipientPhone, out _) && RecipientPhone != null && RecipientPhone.Length <= 10)
                {
                    await DialogService.DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác.", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(lbankName))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng chọn Ngân hàng");
                    return;
                }


                if (string.IsNullOrEmpty(BankAccount))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Số tài khoản ngân hàng");
                    return;
                }
            }

            if (AppData.PaymentType == 3)
            {
                if (string.IsNullOrEmpty(RecipientName))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Tên người nhận");
                    return;
                }

                if (string.IsNullOrEmpty(RecipientId))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Số Chứng minh nhân dân");
                    return;
                }

                if (!int.TryParse(RecipientPhone, out _) && RecipientPhone != null && RecipientPhone.Length <= 10)
                {
                    await DialogService.DisplayAlertAsync("1", "Số điện thoại bạn nhập không chính xác.", "Ok");
                    return;
                }

                if (string.IsNullOrEmpty(Address))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Địa chỉ người nhận");
                    return;
                }
            }


            RecipientUser ruser = new RecipientUser()
            {
                BankName = lbankName,
                RecipientName = this.RecipientName,
                PaymentType = AppData.PaymentType,
                BankAccount = BankAccount,
                login_token = AppData.LoginToken,
                ResonItem = ResonItem,
                Address = Address,
                Phone = RecipientPhone,
                RecipientID = this.RecipientId,
                BankID = lbankId,
                From = this.From

            };

            // This check applies to every payment type and comes after the type-specific checks,
            // so a missing phone is reported only once the other required fields are present.
            if (string.IsNullOrEmpty(ruser.Phone))
            {
                await DisplayAlertAsync("1","Xin nhập số điện thoại");
                return;
            }

            // Any exception from the service calls or JSON reads lands in the catch and is shown
            // through ErrorNotice; the loading dialog is disposed when the using block ends,
            // including on early return.
            try
            {
                using (UserDialogs.Instance.Loading("新增中...."))
                {
                    Data3Service service = new Data3Service();
                    // Payment type 2 must pass a server check first. Code "0100" shows the server
                    // message and stops without saving. Code "0000" shows the returned name, bank,
                    // account and message and asks for confirmation. Any other code shows
                    // res.message, and a null reply shows a system error.
                    if (AppData.PaymentType == 2)
                    {
                        var res = await service.CheckRecipient2Async(ruser);

                        if (res != null)
                        {
                            if (res.code == "0000" || res.code == "0100")
                            {
                                if (res.code == "0100")
                                {
                                    await DisplayAlertAsync("1", res.message);
                                    return;
                                }
                                // Missing keys give null through ?. and show up as empty text in
                                // the confirmation message.
                                JObject data = res.data as JObject;
                                var lName = data["name"]?.ToString();
                                var lBank = data["bank"]?.ToString();
                                var lAccount = data["account"]?.ToString();
                                var lmessage = data["message"]?.ToString();
                                // For example, a name "A", bank "B", account "123" and message
                                // "ok" produce four lines: the name label with A, the bank label
                                // with B, the account label with 123, and then ok.
                                string showmessage = "Tên người nhận:" + lName + ";\n" + "Ngân hàng:" + lBank + ";\n" + "Tài khoản:" + lAccount + ";\n" + lmessage;

                                if (await DisplayAlertAsync("1", showmessage, "128", "129"))
                                {
                                    // The name returned by the server check replaces what the user
                                    // typed before the recipient is saved.
                                    ruser.RecipientName = lName;

                                    // A null reply or a non-success code counts as failure when
                                    // adding; only code "0000" returns to the previous page.
                                    if (From == 0)
                                    {
                                        // Mode 0 always adds a new recipient; success returns to
                                        // the previous page, and failure keeps the user here with
                                        // the entered data.
                                        var result1 = await service.AddRecipient2Async(ruser);

                                        if (result1 != null && result1.code == "0000")
                                        {
                                            await NavigationService.GoBackAsync();
                                        }
                                        else if (result1 != null)
                                        {
                                            await DisplayAlertAsync("Thất bại", result1.message);
                                        }
                                        else
                                        {
                                            await DisplayAlertAsync("Thất bại", "System Error");
                                        }
                                    }
                                    else if (From == 3)
                                    {
                                        // From 3 adds when UpdateRecipientId is 0, and otherwise
                                        // updates the stored recipient with that id.
                                        Result result1;
                                        if (AppData.UpdateRecipientId == 0)
                                        {
                                            result1 = await service.AddRecipient2Async(ruser);
                                        }
                                        else
                                        {
                                            ruser.id = AppData.UpdateRecipientId;
                                            result1 = await new Data6Service().UpdateRecipient2Async(ruser);
                                        }

                                        if (result1 != null && result1.code == "0000")
                                        {
                                            // Resetting the shared id after success means the next
                                            // mode-3 visit adds a new recipient unless some caller
                                            // sets UpdateRecipientId again.
                                            AppData.UpdateRecipientId = 0;
                                            await NavigationService.GoBackAsync();
                                        }
                                        else if (result1 != null)
                                        {
                                            await DisplayAlertAsync("Thất bại", result1.message);
                                        }
                                        else
                                        {
                                            await DisplayAlertAsync("Thất bại", "System Error");
                                        }
                                    }
                                    else
                                    {
                                        // Only modes 1 and 2 reach this branch, and both set order
                                        // in the constructor. A second confirmation is asked
                                        // before the recipient linked to that order is
                                        // overwritten, and declining it leaves everything
                                        // unchanged.
                                        if (await DisplayAlertAsync("1", "Bạn có chắc chắn muốn thay đổi thông tin người nhận không?", "128", "129"))
                                        {
                                            // The update targets the order's own id and its stored
                                            // RecipientId, not any id the user can edit on this
                                            // page.
                                            ruser.OrderId = order.id;
                                            ruser.id = order.RecipientId;
                                            Data6Service service1 = new Data6Service();
                                            var result1 = await service1.UpdateRecipient2Async(ruser);

                                            if (result1 != null)
                                            {
                                                if (result1.code == "0000")
                                                {
                                                    await NavigationService.GoBackAsync();
                                                }
                                                else
                                                {
                                                    await DisplayAlertAsync("Thất bại", result1.message);
                                                }
                                            }
                                            else
                                            {
                                                await DisplayAlertAsync("Thất bại", "System Error");
                                            }
                                        }
                                    }



                                }
                            }
                            else
                            {
                                await DisplayAlertAsync("Thất bại", res.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", "System Error");
                        }

                    }
                    else
                    {
                        // Payment types other than 2 skip the server check and go straight to the
                        // same add or update dispatch by From, keeping the name exactly as typed.
                        if (From == 0)
                        {
                            var result1 = await service.AddRecipient2Async(ruser);

                            if (result1 != null && result1.code == "0000")
                            {
                                await NavigationService.GoBackAsync();
                            }
                            else if (result1 != null)
                            {
                                await DisplayAlertAsync("Thất bại", result1.message);
                            }
                            else
                            {
                                await DisplayAlertAsync("Thất bại", "System Error");
                            }
                        }
                        else if (From == 3)
                        {
                            Result result1;
                            if (AppData.UpdateRecipientId == 0)
                            {
                                result1 = await service.AddRecipient2Async(ruser);
                            }
                            else
                            {
                                ruser.id = AppData.UpdateRecipientId;
                                result1 = await new Data6Service().UpdateRecipient2Async(ruser);
                            }

                            if (result1 != null && result1.code == "0000")
                            {
                                AppData.UpdateRecipientId = 0;
                                await NavigationService.GoBackAsync();
                            }
                            else if (result1 != null)
                            {
                                await DisplayAlertAsync("Thất bại", result1.message);
                            }
                            else
                            {
                                await DisplayAlertAsync("Thất bại", "System Error");
                            }
                        }
                        else
                        {
                            // Same confirmation and order-based update as the payment type 2 path,
                            // used here for modes 1 and 2.
                            if (await DisplayAlertAsync("1", "Bạn có chắc chắn muốn thay đổi thông tin người nhận không?", "128", "129"))
                            {
                                ruser.OrderId = order.id;
                                ruser.id = order.RecipientId;
                                Data6Service service1 = new Data6Service();
                                var result1 = await service1.UpdateRecipient2Async(ruser);

                                if (result1 != null)
                                {
                                    if (result1.code == "0000")
                                    {
                                        await NavigationService.GoBackAsync();
                                    }
                                    else
                                    {
                                        await DisplayAlertAsync("Thất bại", result1.message);
                                    }
                                }
                                else
                                {
                                    await DisplayAlertAsync("Thất bại", "System Error");
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions show their message through ErrorNotice, which also receives the
                // navigation service.
                await ErrorNotice.Notice(DialogService, ("Thất bại"), ex.Message, NavigationService);
            }
        }





        /// <summary>
        /// Copies the entered fields into the shared AppData.Order, with RecipientId reset to 0,
        /// and moves to Recipient2Page. When AppData.Order is null it does nothing at all.
        /// </summary>
        async void Next()
        {
            if (AppData.Order != null)
            {
                AppData.Order.RecipientId = 0;
                AppData.Order.BankAccount = BankAccount;
                AppData.Order.BankName = BankNameItem;
                AppData.Order.RecipientName = RecipientName;
                AppData.Order.RecipientID = RecipientId;
                AppData.Order.RecipientPhone = RecipientPhone;
                AppData.Order.Address = Address;
                AppData.Order.Reson = ResonItem;
                await NavigationService.NavigateAsync("Recipient2Page");
            }
        }

        /// <summary>
        /// Opens the fixed terms page outside the app through Xamarin.Essentials Launcher.
        /// </summary>
        async void Web()
        {
            await Xamarin.Essentials.Launcher.OpenAsync(new Uri("https://transfer-info.example/service-terms.html"));
        }

        /// <summary>
        /// Banks are loaded before the recipient so that the Bank lookup below can find a match in
        /// bList. Mode 1 loads by order.RecipientId and mode 3 by AppData.UpdateRecipientId. Modes
        /// 0 and 2 only load banks. Any exception, including a failed cast on the returned JSON, is
        /// reported through ErrorNotice.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service service = new Data3Service();


                if (AppData.PaymentType == 1 || AppData.PaymentType == 2)
                {
                    // Payment type 1 in USD gets a single fixed bank entry and makes no server
                    // call; every other case for types 1 and 2 asks GetBankAsync.
                    if (AppData.PaymentType == 1 && AppData.Currency == "USD")
                    {
                        bList = new List<PickerItem<int>>();
                        bList.Add(new PickerItem<int>()
                        {
                            Key = 397,
                            Value = "Sacombank"
                        });
                        BankList = new ObservableCollection<PickerItem<int>>(bList);
                    }
                    else
                    {
                        var result = await service.GetBankAsync();
                        // On a null reply or a code other than "0000", bList and BankList keep
                        // their earlier values, which are null on a first visit, so the Bank
                        // lookups below give null.
                        if (result != null && result.code == "0000")
                        {
                            var jarray = (JArray)result.data;
                            bList = new List<PickerItem<int>>();
                            if (jarray != null)
                            {
                                // Each element must be a JSON object with an integer "key" and a
                                // "value"; otherwise the cast or ToString throws, and the catch at
                                // the end handles it.
                                foreach (JObject item1 in jarray)
                                {
                                    bList.Add(new PickerItem<int>()
                                    {
                                        Key = (int)item1["key"],
                                        Value = item1["value"].ToString()
                                    });
                                }
                            }
                            BankList = new ObservableCollection<PickerItem<int>>(bList);
                        }
                    }

                }


                if (From == 1)
                {
                    {
                        Data6Service service1 = new Data6Service();
                        var result = await service1.LoadRecipient2Async(order.RecipientId);
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                JObject data = result.data as JObject;
                                RecipientUser ruser = new RecipientUser()
                                {
                                    id = (int)data["id"],
                                    BankID = (int)data["bank_id"],
                                    BankAccount = data["bank_account"]?.ToString(),
                                    BankName = data["bank_name"]?.ToString(),
                                    RecipientName = data["name"]?.ToString(),
                                    Location = data["location"]?.ToString(),
                                    Address = data["address"]?.ToString(),
                                    Phone = data["phone"]?.ToString(),

                                    RecipientID = data["recipient_id"]?.ToString(),
                                    Status = Convert.ToInt32(data["status"]),
                                    ResonItem = data["reson"]?.ToString()
                                };

                                // ResonItem is restored for every payment type, while the other
                                // fields are copied only where that type's form uses them,
                                // matching the checks in Add.
                                ResonItem = ruser.ResonItem;
                                if (AppData.PaymentType == 1)
                                {
                                    RecipientName = ruser.RecipientName;
                                    RecipientId = ruser.RecipientID;
                                    RecipientPhone = ruser.Phone;


                                    // Where plus DefaultIfEmpty and FirstOrDefault yield null when
                                    // bList is null or holds no entry with that key. For example,
                                    // a bank_id missing from the loaded list leaves Bank null, and
                                    // Add then asks the user to pick a bank.
                                    Bank = bList?.Where(w => w.Key == ruser.BankID.Value).DefaultIfEmpty().FirstOrDefault();

                                }
                                else if (AppData.PaymentType == 2)
                                {
                                    RecipientName = ruser.RecipientName;

                                    RecipientPhone = ruser.Phone;
                                    Bank = bList?.Where(w => w.Key == ruser.BankID.Value).DefaultIfEmpty().FirstOrDefault();

                                    BankAccount = ruser.BankAccount;
                                }
                                else if (AppData.PaymentType == 3)
                                {
                                    RecipientName = ruser.RecipientName;
                                    RecipientId = ruser.RecipientID;
                                    RecipientPhone = ruser.Phone;
                                    Address = ruser.Address;
                                }




                            }
                        }
                    }
                }
                else if (From == 3)
                {
                    {
                        Data6Service service1 = new Data6Service();
                        // Same load and prefill as mode 1, but keyed by the shared
                        // AppData.UpdateRecipientId instead of an order.
                        var result = await service1.LoadRecipient2Async(AppData.UpdateRecipientId);
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                JObject data = result.data as JObject;
                                RecipientUser ruser = new RecipientUser()
                                {
                                    id = (int)data["id"],
                                    BankID = (int)data["bank_id"],
                                    BankAccount = data["bank_account"]?.ToString(),
                                    BankName = data["bank_name"]?.ToString(),
                                    RecipientName = data["name"]?.ToString(),
                                    Location = data["location"]?.ToString(),
                                    Address = data["address"]?.ToString(),
                                    Phone = data["phone"]?.ToString(),

                                    RecipientID = data["recipient_id"]?.ToString(),
                                    Status = Convert.ToInt32(data["status"]),
                                    ResonItem = data["reson"]?.ToString()
                                };

                                ResonItem = ruser.ResonItem;
                                if (AppData.PaymentType == 1)
                                {
                                    RecipientName = ruser.RecipientName;
                                    RecipientId = ruser.RecipientID;
                                    RecipientPhone = ruser.Phone;


                                    Bank = bList?.Where(w => w.Key == ruser.BankID.Value).DefaultIfEmpty().FirstOrDefault();

                                }
                                else if (AppData.PaymentType == 2)
                                {
                                    RecipientName = ruser.RecipientName;

                                    RecipientPhone = ruser.Phone;
                                    Bank = bList?.Where(w => w.Key == ruser.BankID.Value).DefaultIfEmpty().FirstOrDefault();

                                    BankAccount = ruser.BankAccount;
                                }
                                else if (AppData.PaymentType == 3)
                                {
                                    RecipientName = ruser.RecipientName;
                                    RecipientId = ruser.RecipientID;
                                    RecipientPhone = ruser.Phone;
                                    Address = ruser.Address;
                                }




                            }
                        }
                    }
                }

            }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, ("Thất bại"), ex.Message, NavigationService);
            }

        }



    }
}
