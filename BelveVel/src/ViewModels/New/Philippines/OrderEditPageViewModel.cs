/*
 * Loads one order so its recipient and bank details can be edited, then sends the edits back.
 * OnNavigatedTo reads the order id from the navigation parameters, fills the bank picker from
 * GetBankAsync, and loads the order. It then copies the editable fields into bound properties and
 * keeps the order's PaymentType. That PaymentType decides both which input group is visible and
 * which fields Update sends. Update asks for confirmation, builds a partial Order from the current
 * inputs and the stored id, and goes back on a "0000" reply.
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

namespace BelveVel.ViewModels.New.Philippines
{
    public class OrderEditPageViewModel : ViewModelBase
    {
        private string recipientName;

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

        private int bankIndex;

        public int BankIndex
        {
            get { return bankIndex; }
            set { SetProperty(ref bankIndex, value); }
        }

        private string recipientID;

        public string RecipientID
        {
            get { return recipientID; }
            set { SetProperty(ref recipientID, value); }
        }

        private string address;

        public string Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        private PickerItem<int> bank;

        public PickerItem<int> Bank
        {
            get { return bank; }
            set { SetProperty(ref bank, value); }
        }

        /// <summary>
        /// IsVisible1 marks the inputs for payment type 1 (address and recipient ID). IsVisible3
        /// marks the bank inputs for payment type 2. OnNavigatedTo sets them as a pair.
        /// </summary>
        private bool isVisible1;

        public bool IsVisible1
        {
            get { return isVisible1; }
            set { SetProperty(ref isVisible1, value); }
        }

        private bool isVisible2;

        public bool IsVisible2
        {
            get { return isVisible2; }
            set { SetProperty(ref isVisible2, value); }
        }

        private bool isVisible3;

        public bool IsVisible3
        {
            get { return isVisible3; }
            set { SetProperty(ref isVisible3, value); }
        }

        /// <summary>
        /// The picker's source. It stays unset if the bank request fails or returns a code other
        /// than "0000".
        /// </summary>
        private ObservableCollection<PickerItem<int>> bankList;

        public ObservableCollection<PickerItem<int>> BankList
        {
            get { return bankList; }
            set { SetProperty(ref bankList, value); }
        }

        public DelegateCommand UpdateCommand { get; }

        /// <summary>
        /// id, PaymentType and apporder are filled by OnNavigatedTo and read by Update. If the
        /// order load fails, PaymentType stays 0 and Update sends nothing.
        /// </summary>
        private int id { get; set; }
        private int PaymentType { get; set; }
        private Order apporder { get; set; }

        public OrderEditPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            UpdateCommand = new DelegateCommand(Update);
        }

        /// <summary>
        /// Sends only the fields that belong to the order's payment type, together with the id from
        /// navigation and the current login token and member id.
        /// </summary>
        private async void Update()
        {
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
                {
                    Data3Service service = new Data3Service();

                    // The four-argument alert returns whether the user confirmed; declining ends
                    // Update with no request and no message.
                    if (await DisplayAlertAsync("1", "145", "128", "129"))
                    {

                        Order neworder = null;

                        // Type 1 sends address, recipient ID and name, but no bank fields.
                        if (PaymentType == 1)
                        {
                            neworder = new Order()
                            {
                                id = this.id,
                                Address = Address,
                                RecipientID = RecipientID,
                                RecipientName = RecipientName,
                                login_token = AppData.LoginToken,
                                member_id = AppData.MemberID
                            };
                        }
                        else if (PaymentType == 2)
                        {
                            // Type 2 sends the bank key and name from the selected picker item but
                            // no recipient ID. If no bank is selected, reading Bank.Key throws and
                            // the catch reports it under "Fail".
                            neworder = new Order()
                            {
                                id = this.id,
                                BankID = Bank.Key,
                                BankAccount = BankAccount,
                                Address = Address,
                                BankName = Bank.Value,
                                RecipientName = RecipientName,
                                login_token = AppData.LoginToken,
                                member_id = AppData.MemberID
                            };
                        }
                        else
                        {
                            // Any payment type other than 1 or 2 leaves Update after confirmation
                            // without sending a request.
                            return;
                        }

                        var R = await service.UpdateOrderAsync(neworder);

                        if (R != null)
                        {
                            if (R.code == "0000")
                            {
                                // On success the page pops back, so the caller sees any changes
                                // only by reloading.
                                await NavigationService.GoBackAsync();
                            }
                            else
                            {
                                // A non-success code shows the server's message text.
                                await DisplayAlertAsync("1", R.message);
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "System Error");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService,"Fail", ex.Message, NavigationService);
            }
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // The id is parsed before the try block. Any parse failure therefore escapes this
            // method's catch, and the parsed id is used both for loading here and later by Update.
            id = Convert.ToInt32(parameters["id"]);
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
                {

                    List<PickerItem<int>> bList = new List<PickerItem<int>>();

                    Data3Service service = new Data3Service();

                    // The banks load before the order, because the payment type 2 branch looks up
                    // the saved bank in bList.
                    var B_result = await service.GetBankAsync();
                    if (B_result != null && B_result.code == "0000")
                    {
                        // The hard casts to JArray and JObject throw on any other JSON shape, and
                        // the catch reports it as an error.
                        JArray jbank = (JArray)B_result.data;
                        if (jbank != null)
                        {
                            foreach (JObject json in jbank)
                            {
                                bList.Add(new PickerItem<int>
                                {
                                    Key = (int)json["key"],
                                    Value = json["value"].ToString(),
                                });
                            }
                        }

                        BankList = new ObservableCollection<PickerItem<int>>(bList);
                    }

                    // This load runs even if the bank request failed; in that case bList is empty.
                    var A_result = await service.LoadOrderAsync(AppData.MemberID, id, AppData.LoginToken);

                    if (A_result != null)
                    {
                        if (A_result.code == "0000")
                        {
                            // If data is not an object, nothing is filled in and no message is
                            // shown.
                            JObject obj = A_result.data as JObject;


                            if (obj != null)
                            {
                                // A missing "id" key gives 0. The other int, double and DateTime?
                                // casts throw on absent or mistyped keys (the nullable ones allow
                                // null), and the catch reports the failure. "RecipientId" (int)
                                // and "RecipientID" (string) are read from different keys, and
                                // only the string one is copied into the editable RecipientID.
                                apporder = new Order()
                                {
                                    id = obj["id"] != null ? Convert.ToInt32(obj["id"]) : 0,
                                    Amount = (int)obj["Amount"],
                                    BankAccount = obj["BankAccount"]?.ToString(),
                                    BankName = obj["BankName"]?.ToString(),
                                    Currency = obj["Currency"]?.ToString(),
                                    login_token = obj["login_token"]?.ToString(),
                                    OrderNo = obj["OrderNo"]?.ToString(),
                                    PinCode = obj["PinCode"]?.ToString(),
                                    Rate = (double)obj["Rate"],
                                    RecipientId = (int)obj["RecipientId"],
                                    RecipientName = obj["RecipientName"]?.ToString(),
                                    ServiceCharge = (int)obj["ServiceCharge"],
                                    Status = obj["Status"]?.ToString(),
                                    TotalAmount = (int)obj["TotalAmount"],
                                    TransferAmount = (double)obj["TransferAmount"],
                                    TransferTime = (DateTime?)obj["TransferTime"],
                                    Text90 = Language.GetString("90"),
                                    Text91 = Language.GetString("91"),
                                    Text92 = Language.GetString("92"),
                                    Text93 = Language.GetString("93"),
                                    Text94 = Language.GetString("94"),
                                    Text95 = Language.GetString("95"),
                                    ShowButtonName = Language.GetString("46"),
                                    Password = obj["Password"]?.ToString(),
                                    PaymentType = (int)obj["PaymentType"],
                                    PaymentMode = (int?)obj["PaymentMode"],
                                    ShowPassword = false,
                                    StatusKey = (int)obj["StatusKey"],
                                    can_edit = (int)obj["can_edit"],
                                    is_can_edit = (int)obj["can_edit"] == 1,
                                    BankID = (int?)obj["BankID"],
                                    Address = obj["Address"]?.ToString(),
                                    RecipientID = obj["RecipientID"]?.ToString()
                                };

                                // Copies the editable values into the bound properties; Update
                                // reads these bound values rather than apporder.
                                RecipientID = apporder.RecipientID;
                                RecipientName = apporder.RecipientName;
                                BankAccount = apporder.BankAccount;
                                Address = apporder.Address;
                                PaymentType = apporder.PaymentType;

                                if (PaymentType == 1)
                                {
                                    IsVisible1 = true;
                                    IsVisible3 = false;
                                }
                                else if (PaymentType == 2)
                                {
                                    // DefaultIfEmpty makes First return null instead of throwing
                                    // when no key matches, which leaves the picker unselected.
                                    // With an empty bList the lambda never runs. Otherwise a null
                                    // BankID throws on .Value and the failure goes to the catch.
                                    Bank = bList.Where(w => w.Key == apporder.BankID.Value).DefaultIfEmpty().First();
                                    IsVisible3 = true;
                                    IsVisible1 = false;
                                }
                                else
                                {
                                    // Any other payment type hides both input groups; Update will
                                    // also send nothing for it.
                                    IsVisible3 = false;
                                    IsVisible1 = false;
                                }

                            }

                        }
                        else
                        {
                            // A non-"0000" order reply shows its message, and the inputs keep
                            // their previous values.
                            await DisplayAlertAsync("Fail", A_result.message);
                        }

                    }
                    else
                    {
                        await DisplayAlertAsync("Fail", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
    }
}
