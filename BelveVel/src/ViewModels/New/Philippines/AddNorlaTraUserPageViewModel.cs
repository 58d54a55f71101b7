/*
 * Collects a recipient's name, phone, address, ID and relationship and registers the recipient
 * with DataService. The account number comes from shared app state, not from the form. The
 * constructor fills the relationship choices and the Label1 flag, the bound properties hold the
 * user's input, and AddCommand runs Add. Add checks the fields in a fixed order, posts the
 * recipient, and then leaves the page. AppData.PaymentType, AppData.NorlaTraID and
 * AppData.LoginToken are read when Add runs, so they must be set before the user presses Add.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    /// <summary>
    /// Form for adding a recipient whose account number is taken from AppData.NorlaTraID instead of
    /// from user input. The only check it makes against the server is the "0000" result code.
    /// </summary>
    public class AddNorlaTraUserPageViewModel : ViewModelBase
    {
        public AddNorlaTraUserPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
            AddCommand = new DelegateCommand(Add);
            BackCommand = new DelegateCommand(OnBack);
            // Label1 is switched on only for payment type 2; every other type leaves it false.
            if (AppData.PaymentType == 2)
            {
                Label1 = true;
            }
            // The picker offers five localized entries, keys 122 to 126, and starts on the entry
            // for key 123. The relationship check in Add therefore passes unless ResonItem is
            // later set to an empty value.
            List<string> list = new List<string>();
            list.Add(Language.GetString("122"));
            list.Add(Language.GetString("123"));
            list.Add(Language.GetString("124"));
            list.Add(Language.GetString("125"));
            list.Add(Language.GetString("126"));
            ResonList = new ObservableCollection<string>(list.ToArray());
            ResonItem = Language.GetString("123");
        }

        private async void OnBack()
        {
            // Back navigates to the recipient list by page name rather than calling GoBackAsync.
            await NavigationService.NavigateAsync("PHPRecipientPage");
        }

        private string recipientName;
        /// <summary>
        /// Read once from the language table when the view model is built; after that it changes
        /// only through the Text121 setter.
        /// </summary>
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


        private string address;

        public string Address
        {
            get => address;
            set => SetProperty(ref address, value);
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
            // No bank is chosen on this page, so every recipient is sent with an empty bank name
            // and a null bank id.
            string bankName = "";
            int? bankId = null;

            // The recipient is built from the current field values before any validation, and the
            // checks below only decide whether it is sent. The display name joins all three name
            // parts with single spaces even when the middle name is empty, so "Ana", "" and "Cruz"
            // give "Ana  Cruz" with two spaces.
            RecipientUser ruser = new RecipientUser()
            {
                BankName = bankName,
                RecipientName = FirstName + " " + MidName + " " + LastName,
                FirstName = FirstName,
                LastName = LastName,
                MidName = MidName,
                PaymentType = AppData.PaymentType,
                BankAccount = AppData.NorlaTraID,
                login_token = AppData.LoginToken,
                ResonItem = ResonItem,
                Address = Address,
                Phone = RecipientPhone,
                RecipientID = RecipientId,
                BankID = bankId,
            };

            // Checks stop at the first missing field, in this order: relationship, phone, first
            // name, last name, address, recipient ID. The middle name is optional, and the phone
            // is only tested for being non-empty.
            if (string.IsNullOrEmpty(ResonItem))
            {
                await DialogService.DisplayAlertAsync("Warning", "Please input the relationship with member", "Ok");
                return;
            }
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
            if (string.IsNullOrEmpty(RecipientId))
            {
                await DialogService.DisplayAlertAsync("Warning", "Please input the Recipient ID", "Ok");
                return;
            }


            try
            {
                // The loading indicator stays up for the server call and is dismissed when the
                // using block ends, including when an exception leaves the block.
                using (UserDialogs.Instance.Loading("新增中...."))
                {
                    DataService service = new DataService();
                    Result loginResult = await service.AddRecipient3Async(ruser);
                    if (loginResult != null)
                    {
                        // On success, iOS 12 navigates to the recipient list by relative name.
                        // Other iOS versions use an absolute path, which in Prism rebuilds the
                        // navigation stack from that page. Other platforms go back one page.
                        if (loginResult.code == "0000")
                        {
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
                            // A code other than "0000" shows the server's own message, while a
                            // null result is reported as a system error.
                            await DisplayAlertAsync("Failed", loginResult.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Failed", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown by the service call or by navigation lands here, and its
                // message is passed to ErrorNotice.
                await ErrorNotice.Notice(DialogService, "Failed", ex.Message, NavigationService);
            }
        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {

        }
    }
}
