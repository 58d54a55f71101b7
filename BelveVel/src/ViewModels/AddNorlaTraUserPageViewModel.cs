/*
 * Collects a recipient's relationship, first and last name, phone, address and ID, and checks them
 * in a fixed order. It then sends them through DataService.AddRecipient3Async and goes back to the
 * previous page when the result code is "0000". The constructor fills the relationship choices
 * from Language strings and preselects one, so the relationship check passes unless the binding
 * clears it. Payment type, login token and account are read from AppData when Add runs, so AppData
 * must hold them before the command fires.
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

namespace BelveVel.ViewModels
{
    /// <summary>
    /// View model for registering a recipient whose bank account is always taken from
    /// AppData.NorlaTraID rather than from user input; it has no bank picker, so BankID is always
    /// null and BankName always empty.
    /// </summary>
    public class AddNorlaTraUserPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Read once when the view model is built; Text121 exposes it to the view, and setting it
        /// raises a change notification.
        /// </summary>
        private string text121 = Language.GetString("121");
        public AddNorlaTraUserPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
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

            // These are five localized entries, and the default picked below is the second of
            // them, so ResonItem starts out non-empty.
            List<string> reasonList = new List<string>();
            reasonList.Add(Language.GetString("122"));
            reasonList.Add(Language.GetString("123"));
            reasonList.Add(Language.GetString("124"));
            reasonList.Add(Language.GetString("125"));
            reasonList.Add(Language.GetString("126"));

            ResonList = new ObservableCollection<string>(reasonList.ToArray());
            // Because an entry is preselected, the empty-relationship warning in Add only appears
            // if the view clears ResonItem.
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
        /// Builds the request from the current field values, then checks relationship, phone, first
        /// name, last name, address and ID in that order. The first empty one shows its warning and
        /// ends the method, so a form missing both phone and address reports only the phone. The
        /// order matters only for which message appears, because nothing is sent until every check
        /// passes.
        /// </summary>
        private async void Add()
        {
            string text = "";
            int? key = null;
            // RecipientName joins the two parts with a space: "An" and "Tran" give "An Tran". If
            // both are null the result is a single space, but the name checks below stop that case
            // before anything is sent.
            var recipient = new RecipientUser
            {
                BankName = text,
                RecipientName = FirstName + " " + LastName,
                FirstName = FirstName,
                LastName = LastName,
                PaymentType = AppData.PaymentType,
                BankAccount = AppData.NorlaTraID,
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

            // The loading indicator is created inside the try, so it is disposed on every return
            // path and before the catch shows an exception message.
            try
            {
                using (UserDialogs.Instance.Loading("新增中...."))
                {
                    var service = new DataService();
                    var ret = await service.AddRecipient3Async(recipient);
                    // A null response and a non-"0000" code both keep the user on the page with an
                    // error dialog; only "0000" navigates back.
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

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            
        }
    }
}
