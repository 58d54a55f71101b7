/*
 * Adds a recipient whose required fields depend on AppData.PaymentType. The constructor reads the
 * type once to choose which of seven visibility flags are on, and Add reads it again to choose its
 * checks. OnNavigatedTo fills BankList for payment types 1 and 2, the Bank picker draws from that
 * list, and Add takes the picked entry's Value and Key as bank name and bank ID. For type 2, Add
 * first asks Data3Service.CheckRecipient2Async to look the account up and has the user confirm the
 * result before AddRecipient2Async saves it. Other types save directly, and a saved recipient
 * makes the page go back.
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
using Xamarin.Essentials;

namespace BelveVel.ViewModels
{
    public class AddRecipient2PageViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once at construction; Text121 exposes it to the view.
        /// </summary>
        private string text121 = Language.GetString("121");
        public AddRecipient2PageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
            AddCommand = new DelegateCommand(Add);
            // WebCommand only opens a fixed page through the Xamarin.Essentials Launcher and does
            // not touch the form.
            WebCommand = new DelegateCommand(Web);

            // Only types 1, 2 and 3 call a Bind method; for any other type all seven flags stay
            // false.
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

            // Five localized relationship choices; the default set below is the second one, so the
            // relationship check in Add passes unless the view clears it.
            List<string> reasonList = new List<string>();
            reasonList.Add(Language.GetString("122"));
            reasonList.Add(Language.GetString("123"));
            reasonList.Add(Language.GetString("124"));
            reasonList.Add(Language.GetString("125"));
            reasonList.Add(Language.GetString("126"));

            ResonList = new ObservableCollection<string>(reasonList.ToArray());
            ResonItem = Language.GetString("123");
        }
        private Order order { get; set; }
        private string recipientName;

        public string RecipientName
        {
            get
            {
                return recipientName;
            }
            set
            {
                SetProperty(ref recipientName, value);
            }
        }
        private bool label1;

        public bool Label1
        {
            get
            {
                return label1;
            }
            set
            {
                SetProperty(ref label1, value);
            }
        }
        private string recipientId;

        public string RecipientId
        {
            get
            {
                return recipientId;
            }
            set
            {
                SetProperty(ref recipientId, value);
            }
        }
        private bool label2;

        public bool Label2
        {
            get
            {
                return label2;
            }
            set
            {
                SetProperty(ref label2, value);
            }
        }
        private string recipientPhone;

        public string RecipientPhone
        {
            get
            {
                return recipientPhone;
            }
            set
            {
                SetProperty(ref recipientPhone, value);
            }
        }
        private bool label3;

        public bool Label3
        {
            get
            {
                return label3;
            }
            set
            {
                SetProperty(ref label3, value);
            }
        }
        private string bankName;

        public string BankName
        {
            get
            {
                return bankName;
            }
            set
            {
                SetProperty(ref bankName, value);
            }
        }
        private string bankNameItem;

        public string BankNameItem
        {
            get
            {
                return bankNameItem;
            }
            set
            {
                SetProperty(ref bankNameItem, value);
            }
        }
        private bool label4;

        public bool Label4
        {
            get
            {
                return label4;
            }
            set
            {
                SetProperty(ref label4, value);
            }
        }
        private string bankAccount;

        public string BankAccount
        {
            get
            {
                return bankAccount;
            }
            set
            {
                SetProperty(ref bankAccount, value);
            }
        }
        private bool label5;

        public bool Label5
        {
            get
            {
                return label5;
            }
            set
            {
                SetProperty(ref label5, value);
            }
        }
        private string address;

        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                SetProperty(ref address, value);
            }
        }
        private bool label6;

        public bool Label6
        {
            get
            {
                return label6;
            }
            set
            {
                SetProperty(ref label6, value);
            }
        }
        private bool label7;

        public bool Label7
        {
            get
            {
                return label7;
            }
            set
            {
                SetProperty(ref label7, value);
            }
        }
        private PickerItem<int> bank;

        public PickerItem<int> Bank
        {
            get
            {
                return bank;
            }
            set
            {
                SetProperty(ref bank, value);
            }
        }
        private ObservableCollection<PickerItem<int>> bankList;

        public ObservableCollection<PickerItem<int>> BankList
        {
            get
            {
                return bankList;
            }
            set
            {
                SetProperty(ref bankList, value);
            }
        }
        private ObservableCollection<string> resonList;

        public ObservableCollection<string> ResonList
        {
            get
            {
                return resonList;
            }
            set
            {
                SetProperty(ref resonList, value);
            }
        }

        public string Text121
        {
            get
            {
                return text121;
            }
            set
            {
                SetProperty(ref text121, value);
            }
        }
        private string resonItem;

        public string ResonItem
        {
            get
            {
                return resonItem;
            }
            set
            {
                SetProperty(ref resonItem, value);
            }
        }
        public DelegateCommand AddCommand { get; }
        public DelegateCommand WebCommand { get; }

        /// <summary>
        /// Each Bind method starts from Clear so that only its own flags end up true; type 1 turns
        /// on flags 1 to 4.
        /// </summary>
        private void Bind1()
        {
            Clear();
            Label1 = true;
            Label2 = true;
            Label3 = true;
            Label4 = true;
        }
        /// <summary>
        /// Type 2 turns on flags 1, 3, 4 and 5 and leaves flag 2 off.
        /// </summary>
        private void Bind2()
        {
            Clear();
            Label1 = true;
            Label3 = true;
            Label4 = true;
            Label5 = true;
        }
        /// <summary>
        /// Type 3 turns on flags 1, 2, 3, 6 and 7, and it is the only set that uses flags 6 and 7.
        /// </summary>
        private void Bind3()
        {
            Clear();
            Label1 = true;
            Label2 = true;
            Label3 = true;
            Label6 = true;
            Label7 = true;
        }
        /// <summary>
        /// Resets all seven flags so that a Bind call never keeps a flag raised by an earlier one.
        /// </summary>
        private void Clear()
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
        /// Validation runs before any network call and stops at the first empty field, showing its
        /// message through the base class alert. Which fields are required depends on the payment
        /// type: type 1 needs name, ID, phone and bank; type 2 needs name, phone, bank and account;
        /// type 3 needs name, ID, phone and address. Any other type reaches only the relationship
        /// and phone checks.
        /// </summary>
        private async void Add()
        {
            string text = "";
            int? key = null;
            // With no bank picked, text stays empty and key stays null, so types 1 and 2 stop at
            // the bank check. Type 3 and other types then send an empty bank name and a null
            // BankID.
            if (Bank != null)
            {
                text = Bank.Value;
                key = Bank.Key;
            }

            // This reads the backing field, which holds the same value as ResonItem and starts as
            // the preselected entry.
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
                if (string.IsNullOrEmpty(RecipientPhone))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Số điện thoại người nhận");
                    return;
                }
                if (string.IsNullOrEmpty(text))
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

                if (string.IsNullOrEmpty(RecipientPhone))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Số điện thoại người nhận");
                    return;
                }
                if (string.IsNullOrEmpty(text))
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
                if (string.IsNullOrEmpty(RecipientPhone))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Số điện thoại người nhận");
                    return;
                }
                if (string.IsNullOrEmpty(Address))
                {
                    await DisplayAlertAsync("1", "Xin vui lòng điền Địa chỉ người nhận");
                    return;
                }
            }

            var recipient = new RecipientUser
            {
                BankName = text,
                RecipientName = RecipientName,
                PaymentType = AppData.PaymentType,
                BankAccount = BankAccount,
                login_token = AppData.LoginToken,
                ResonItem = ResonItem,
                Address = Address,
                Phone = RecipientPhone,
                RecipientID = RecipientId,
                BankID = key,
            };

            // Types 1 to 3 have already checked the phone, so this check is what requires a phone
            // for every other payment type.
            if (string.IsNullOrEmpty(recipient.Phone))
            {
                await DisplayAlertAsync("1", "Xin nhập số điện thoại");
                return;
            }
            
            try
            {
                // The indicator is created inside the try, so it is disposed on every return path
                // and before the catch shows an exception message.
                using (UserDialogs.Instance.Loading("新增中...."))
                {
                    var service = new Data3Service();
                    // Only type 2 looks the account up before saving.
                    if (AppData.PaymentType == 2)
                    {
                        var ret1 = await service.CheckRecipient2Async(recipient);
                        if (ret1 != null)
                        {
                            // Both "0000" and "0100" enter this branch. With "0100" the server
                            // message is shown and Add stops without saving, while any other code
                            // shows the message as an error.
                            if (ret1.code == "0000" || ret1.code == "0100")
                            {
                                var alert = "";
                                if (ret1.code == "0100")
                                {
                                    alert = ret1.message;
                                    await DisplayAlertAsync("1", alert);
                                    return;
                                }
                                // The lookup data is read as an object with name, bank, account
                                // and message keys. Because of the ?. operator a missing key
                                // becomes null, and string concatenation shows null as nothing, so
                                // a missing "bank" key gives "Ngân hàng:;" in the text.
                                var obj = ret1.data as JObject;
                                var name = obj["name"]?.ToString();
                                var bank = obj["bank"]?.ToString();
                                var acc = obj["account"]?.ToString();
                                var msg = obj["message"]?.ToString();
                                alert = "Tên người nhận:" + name + ";\nNgân hàng:" + bank + ";\nTài khoản:" + acc + ";\n" + msg;
                                // A false result means the user picked the second button, which
                                // ends Add with nothing saved.
                                if (await DisplayAlertAsync("1", alert, "128", "129") == false)
                                {
                                    return;
                                }
                                // The name returned by the lookup replaces what the user typed, so
                                // the saved recipient carries the server's name, or null if that
                                // key was missing.
                                recipient.RecipientName = name;
                                var ret2 = await service.AddRecipient2Async(recipient);
                                // Only a "0000" result code counts as success; any other code
                                // shows the server message.
                                if (ret2 != null && ret2.code == "0000")
                                {
                                    await NavigationService.GoBackAsync();
                                }
                                else if (ret2 != null)
                                {
                                    await DialogService.DisplayAlertAsync("錯誤", ret2.message, "確認");
                                }
                                else
                                {
                                    await DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
                                }
                            }
                            else
                            {
                                await DialogService.DisplayAlertAsync("錯誤", ret1.message, "確認");
                            }
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
                        }
                    }
                    else
                    {
                        // Types other than 2 save without a lookup, and the result is handled the
                        // same way as on the type 2 path.
                        var ret2 = await service.AddRecipient2Async(recipient);
                        if (ret2 != null && ret2.code == "0000")
                        {
                            await NavigationService.GoBackAsync();
                        }
                        else if (ret2 != null)
                        {
                            await DialogService.DisplayAlertAsync("錯誤", ret2.message, "確認");
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }
        private async void Next()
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
        private async void Web()
        {
            await Launcher.OpenAsync("https://www.remit-guide.example/service-terms.html");
        }
        /// <summary>
        /// Runs on every navigation to the page and replaces BankList each time it succeeds. Type 3
        /// and any other type leave the list untouched, so their picker has no entries.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                var service = new Data3Service();

                if (AppData.PaymentType == 1 || AppData.PaymentType == 2)
                {
                    // Type 1 in USD gets a fixed one-entry list without a server call. The return
                    // still disposes the loading indicator, because it leaves the using block.
                    if (AppData.PaymentType == 1 && AppData.Currency == "USD")
                    {
                        var a = new List<PickerItem<int>>();
                        a.Add(new PickerItem<int> { Key = 397, Value = "Sacombank" });
                        BankList = new ObservableCollection<PickerItem<int>>(a);
                        return;
                    }
                    
                    var ret = await service.GetBankAsync();
                    // A null response or a code other than "0000" leaves BankList as it was, which
                    // is null on the first visit.
                    if (ret != null)
                    {
                        if (ret.code == "0000")
                        {
                            // A null data value casts to null and gives an empty list. Otherwise
                            // each element must be an object whose "key" converts to int and whose
                            // "value" exists, or the conversion throws.
                            var data = (JArray)ret.data;
                            var list = new List<PickerItem<int>>();
                            if (data != null)
                            {
                                foreach (JObject obj in data)
                                {
                                    list.Add(new PickerItem<int>
                                    {
                                        Key = (int)obj["key"],
                                        Value = obj["value"].ToString()
                                    });
                                }
                            }
                            BankList = new ObservableCollection<PickerItem<int>>(list);
                        }
                    }
                }
            }
        }
    }
}
