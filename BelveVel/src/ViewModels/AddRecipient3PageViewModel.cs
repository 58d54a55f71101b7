/*
 * Adds a recipient entered as a first and last name, whose required fields depend on
 * AppData.PaymentType, and sends it through DataService.AddRecipient3Async; only a "0000" result
 * navigates back. OnNavigatedTo reloads the bank picker from Data3Service.GetBankAsync on each
 * visit, whatever the payment type. Add reads the picked entry's Value and Key as the bank name
 * and bank ID. Relationship choices come from Language strings, and the constructor preselects one
 * of them.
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
using System.Threading.Tasks;

namespace BelveVel.ViewModels
{
    public class AddRecipient3PageViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once at construction; Text121 exposes it to the view, and setting it raises a
        /// change notification.
        /// </summary>
        private string text121 = Language.GetString("121");
        public AddRecipient3PageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
            AddCommand = new DelegateCommand(Add);
            
            // Label1 is raised only for payment type 2; for any other value it keeps its default
            // of false.
            if (AppData.PaymentType == 2)
            {
                Label1 = true;
            }

            // Five localized relationship choices; the default set below is the second one, so
            // ResonItem starts out non-empty and the relationship check passes unless the view
            // clears it.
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
        private string firstName;

        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                SetProperty(ref firstName, value);
            }
        }

        private string lastName;

        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                SetProperty(ref lastName, value);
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
        /// <summary>
        /// Builds the request from the current values, then runs checks that stop at the first
        /// empty field. The relationship is required for every type. Beyond that, type 1 needs
        /// phone, names and address; type 2 needs all seven inputs including a picked bank; type 3
        /// needs only the address; and types 4 to 6 need only the bank account. Any other type
        /// needs nothing more.
        /// </summary>
        private async void Add()
        {
            string text = "";
            int? key = null;
            // Without a pick, BankName is empty and BankID is null; only type 2 rejects that, and
            // every other type sends it as is.
            if (Bank != null)
            {
                text = Bank.Value;
                key = Bank.Key;
            }
            // RecipientName is built as first name, a space, then last name, so "An" and "Tran"
            // give "An Tran". Types 3 to 6 do not check the names, so two null names are sent as a
            // single space.
            var recipient = new RecipientUser
            {
                BankName = text,
                RecipientName = FirstName + " " + LastName,
                FirstName = FirstName,
                LastName = LastName,
                PaymentType = AppData.PaymentType,
                BankAccount = BankAccount,
                login_token = AppData.LoginToken,
                ResonItem = ResonItem,
                Address = Address,
                Phone = RecipientPhone,
                RecipientID = RecipientId,
                BankID = key,
            };

            if (string.IsNullOrEmpty(ResonItem))
            {
                await DialogService.DisplayAlertAsync("Warning", "Please input the relationship with member", "Ok");
                return;
            }
            // Phone, first name, last name and address are checked in that order, so a form
            // missing both phone and address reports only the phone.
            if (AppData.PaymentType == 1)
            {
                if (string.IsNullOrEmpty(RecipientPhone))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the Phone number", "Ok");
                    return;
                }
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
                if (string.IsNullOrEmpty(Address))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the address", "Ok");
                    return;
                }
            }
            // Type 2 is the only type that requires a picked bank, a recipient ID and an account
            // together.
            if (AppData.PaymentType == 2)
            {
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
                if (string.IsNullOrEmpty(text))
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
                if (string.IsNullOrEmpty(RecipientPhone))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the Phone number", "Ok");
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
            // Types 4, 5 and 6 share this single check, and none of them requires a bank pick.
            if (AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6)
            {
                if (string.IsNullOrEmpty(BankAccount))
                {
                    await DialogService.DisplayAlertAsync("Warning", "Please input the BankAccount", "Ok");
                    return;
                }
            }
  
            // The loading indicator is created inside the try, so it is disposed on every exit and
            // before the catch shows an exception message.
            try
            {
                using (UserDialogs.Instance.Loading("新增中...."))
                {
                    var service = new DataService();
                    var ret = await service.AddRecipient3Async(recipient);
                    // A null response and a non-"0000" code both keep the user on the page with an
                    // error dialog; only "0000" goes back.
                    if (ret != null)
                    {
                        if (ret.code == "0000")
                        {
                            await NavigationService.GoBackAsync();
                        }
                        else
                        {
                            await DialogService.DisplayAlertAsync("錯誤", ret.message, "確認");
                        }
                    }
                    else
    {
                        await DialogService.DisplayAlertAsync("錯誤", "系統異常", "確認");
                    }
                }
            }
            catch (Exception ex)
            {
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }
        public Task Initialization { get; private set; }
        private async Task InitializeAsync()
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                var service = new Data3Service();
                var ret = await service.GetBankAsync();
                if (ret != null)
                {
                    if (ret.code == "0000")
                    {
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

        /// <summary>
        /// Fetches the bank list on every navigation, whatever the payment type, and replaces
        /// BankList only when the response is non-null with code "0000". Any other outcome keeps
        /// the previous list, which is null on the first visit.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                var service = new Data3Service();
                var ret = await service.GetBankAsync();
                if (ret != null)
                {
                    if (ret.code == "0000")
                    {
                        // A null data value casts to null and gives an empty picker. Otherwise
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
                        // A new collection is assigned rather than filling the old one, so the
                        // setter's change notification is what makes the picker reload.
                        BankList = new ObservableCollection<PickerItem<int>>(list);
                    }
                }
            }

        }
    }
}
