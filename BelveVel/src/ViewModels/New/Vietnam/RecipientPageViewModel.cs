/*
 * Lists the member's saved recipients for the current payment type and turns a tapped recipient
 * into the recipient part of the pending transfer. OnNavigatedTo fetches the list and builds
 * RecipientUser items with icon and visibility flags. ItemTapped screens the choice, may confirm a
 * quick recipient's details with the server, then copies the details onto AppData.Order, which the
 * rate page's Next fills, and opens the order page. Deleting a recipient calls the service and
 * reloads the list by running OnNavigatedTo again.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BelveVel.Models;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using BelveVel.Service;
using BelveVel.Views;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class RecipientPageViewModel : ViewModelBase
    {
        private RecipientUser itemListSelected;
        ObservableCollection<RecipientUser> recipientUsers;
        /// <summary>
        /// Set from the navigation parameters in OnNavigatingTo; the tap handler reads
        /// AppData.Order rather than this field.
        /// </summary>
        Order order { get; set; }
        public RecipientUser ItemListSelected
        {
            get { return itemListSelected; }
            set { SetProperty(ref itemListSelected, value); }
        }
        public ObservableCollection<RecipientUser> RecipientUsers
        {
            get { return recipientUsers; }
            set { SetProperty(ref recipientUsers, value); }
        }
        public DelegateCommand AddCommand { get; }
        public DelegateCommand<RecipientUser> ItemTappedCommand { get; set; }
        public DelegateCommand<int?> DeleteCommand { get; }
        public DelegateCommand BackCommand { get; }
        public RecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
               : base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
            AddCommand = new DelegateCommand(Add);
            ItemTappedCommand = new DelegateCommand<RecipientUser>(ItemTapped);
            // The command's parameter is the recipient id passed on to the delete call.
            DeleteCommand = new DelegateCommand<int?>(Cancel);
            BackCommand = new DelegateCommand(OnBack);
        }
        private async void OnBack()
        {
            await NavigationService.NavigateAsync("VNDMainPage");
        }
        /// <summary>
        /// Ignores a null tap. A recipient with Status 0 only gets an alert, and the tap does
        /// nothing while AppData.From is "UpdateRecipientFromMain".
        /// </summary>
        private async void ItemTapped(RecipientUser user)
        {
            if (user != null)
            {
                if (user.Status == 0)
                {
                    await DisplayAlertAsync("1", "152");
                }
                else
                {

                    if (AppData.From == "UpdateRecipientFromMain")
                    {
                        return;
                    }
                    // A recipient with Version below 1 goes to the add-recipient page instead.
                    // From is set to "Update1" and the recipient id is stored on the order, and
                    // this path never reaches the order page.
                    if (user.Version < 1)
                    {
                        AppData.From = "Update1";
                        if (AppData.Order != null)
                        {
                            AppData.Order.RecipientId = user.id;
                            await NavigationService.NavigateAsync("VNDAddRecipientPage");
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "Order Error", "ok");
                        }
                        return;
                    }
                    // Only payment type 2 recipients with ApiType 0 and Mode 0 get the server
                    // check. If the user accepts, the name returned by the server replaces
                    // RecipientName before it is copied to the order. If the user declines, or the
                    // response is null or not "0000", the tap still proceeds with the stored name.
                    if (user.PaymentType == 2 && user.ApiType == 0 && user.Mode == 0)
                    {
                        using (Acr.UserDialogs.UserDialogs.Instance.Loading("Check...."))
                        {
                            //檢查
                            Data3Service service = new Data3Service();
                            var data = await service.CheckQuickRecipient2Async(user.id);
                            if (data != null)
                            {
                                
                                if (data.code == "0000")
                                {
                                    var info = data.data as JObject;
                                    var name = info["name"]?.ToString();
                                    var bank = info["bank"]?.ToString();
                                    var account = info["account"]?.ToString();
                                    var message = info["message"]?.ToString();
                                    string msg = "Tên người nhận:" + name + ";"
                                                 + "\nNgân hàng:" + bank + ";"
                                                 + "\nTài khoản:" + account + ";\n"
                                                 + message + "";

                                    bool ok = await DisplayAlertAsync("1", msg, "128", "129");
                                    if (ok)
                                    {
                                        user.RecipientName = name;
                                        await service.UpdateQuickRecipient2Async(user.id);
                                    }
                                }
                            }
                        }
                    }
                    // When AppData.Order is null nothing happens here and no message is shown,
                    // unlike on the Version path above.
                    if (AppData.Order != null)
                    {
                        AppData.Order.RecipientId = user.id;
                        AppData.Order.BankAccount = user.BankAccount;
                        AppData.Order.BankName = user.BankName;
                        AppData.Order.RecipientName = user.RecipientName;
                        AppData.Order.RecipientID = user.RecipientID;
                        AppData.Order.RecipientPhone = user.Phone;
                        AppData.Order.Address = user.Address;
                        AppData.Order.Reson = user.ResonItem;
                        AppData.Order.BankID = user.BankID;
                        // Same rule as on the rate page: iOS versions other than major version 12
                        // use an absolute path, which replaces the navigation stack.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            if (DeviceInfo.Version.Major == 12)
                            {
                                await NavigationService.NavigateAsync("VNDOrderPage");
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("/VNDOrderPage");
                            }
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("VNDOrderPage");
                        }
                    }
                }
            }
        }
        private async void Add()
        {
            await NavigationService.NavigateAsync("VNDAddRecipientPage");
        }
        /// <summary>
        /// Confirms, then deletes the recipient by id for the current member and token. For a null
        /// id, id.Value throws InvalidOperationException and the catch shows its message. On code
        /// "0000" the list is rebuilt by calling OnNavigatedTo(null), whose body does not read its
        /// parameters.
        /// </summary>
        private async void Cancel(int? id)
        {
            try
            {
               
                bool a = await DisplayAlertAsync("1", "Bạn có muốn xoá không?","128","129");
                if (a)
                {
                    using (Acr.UserDialogs.UserDialogs.Instance.Loading("讀取中...."))
                    {
                        int acwa = id.Value;
                        int mid = AppData.MemberID;
                        string token = AppData.LoginToken;
                        Data3Service dataService = new Data3Service();
                        var data = await dataService.DelRecipientAsync(mid, acwa, token,AppData.Version);
                        if (data != null)
                        {
                            if (data.code == "0000")
                            {
                                OnNavigatedTo(null);
                            }
                            else
                            {
                                await DisplayAlertAsync("1", data.message);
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
                await DisplayAlertAsync("1", ex.Message);
            }
        }
        /// <summary>
        /// Fetches recipients for AppData.PaymentType and assigns RecipientUsers a new collection,
        /// so the bound list is replaced rather than edited in place.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
           
            try
            {
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
                {
                    Data3Service dataService = new Data3Service();
                     
                    var data = await dataService.LoadRecipient2ListAsync(AppData.PaymentType, AppData.LoginToken);
                    if (data != null)
                    {
                        if (data.code == "0000")
                        {
                            List<RecipientUser> recipientUsersq = new List<RecipientUser>();
                            JArray info = data.data as JArray;
                            if (info != null)
                            {
                                // Numbers the items from 1 in the order the server returns them.
                                int i = 1;
                                foreach (var img in info)
                                {

                                    // The (int) casts on id, bank_id, fix_status and version throw
                                    // when a key is missing, which sends the whole load to the
                                    // catch. Status, api_type and mode go through Convert.ToInt32,
                                    // which gives 0 for a missing key.
                                    RecipientUser recipientUser = new RecipientUser
                                    {
                                        index = i,
                                        id = (int)img["id"],
                                        BankID = (int)img["bank_id"],
                                        BankAccount = img["bank_account"]?.ToString(),
                                        BankName = img["bank_name"]?.ToString(),
                                        RecipientName = img["name"]?.ToString(),
                                        login_token = img["login_token"]?.ToString(),
                                        Address = img["address"]?.ToString(),
                                        PaymentType = AppData.PaymentType,
                                        Phone = img["phone"]?.ToString(),
                                        RecipientID = img["recipient_id"]?.ToString(),
                                        Status = Convert.ToInt32(img["status"]),
                                        ApiType = Convert.ToInt32(img["api_type"]),
                                        Mode = Convert.ToInt32(img["mode"]),
                                        ResonItem = img["reson"]?.ToString(),
                                        FixName = img["fix_name"]?.ToString(),
                                        FixStatus = (int)img["fix_status"],
                                        Version = (int)img["version"]
                                    };
                                    i++;
                                    // ApiType 1 shows the icon named "quick"; any other value
                                    // hides the icon.
                                    if (recipientUser.ApiType == 1)
                                    {
                                        recipientUser.Icon = "quick";
                                        recipientUser.ShowIcon = true;
                                    }
                                    else
                                    {
                                        recipientUser.ShowIcon = false;
                                    }
                                    // PaymentType comes from AppData for every item, so all items
                                    // take the same branch. Type 1 shows bank and user ID, type 2
                                    // shows bank and account, type 3 shows none of the three, and
                                    // other values leave the flags at their defaults.
                                    if (recipientUser.PaymentType == 1)
                                    {
                                        recipientUser.ShowBank = true;
                                        recipientUser.ShowBankAccount = false;
                                        recipientUser.ShowUserID = true;
                                    }
                                    else if (recipientUser.PaymentType == 2)
                                    {
                                        recipientUser.ShowBank = true;
                                        recipientUser.ShowBankAccount = true;
                                        recipientUser.ShowUserID = false;
                                    }
                                    else if (recipientUser.PaymentType == 3)
                                    {
                                        recipientUser.ShowBank = false;
                                        recipientUser.ShowBankAccount = false;
                                        recipientUser.ShowUserID = false;
                                    }
                                    recipientUsersq.Add(recipientUser);
                                }
                                // An empty array still replaces the list before the notice is
                                // shown; if data is not a JArray, the list is left as it was.
                                this.RecipientUsers = new ObservableCollection<RecipientUser>(recipientUsersq);
                                if (recipientUsersq.Count == 0)
                                {
                                    await DisplayAlertAsync("1", "Chú ý\nXin thêm thông tin người nhận");
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Thất bại", data.message);
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Thất bại", "System Error");
                    }
                    
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Thất bại", ex.Message, NavigationService);
            }
        }
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // The cast throws InvalidCastException if the "Order" entry holds a value of another
            // type.
            this.order = (Order)parameters["Order"];
        }
    }
}
