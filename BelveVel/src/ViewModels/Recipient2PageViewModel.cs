/*
 * Lists the member's saved recipients for the current payment type and lets the user pick, add or
 * delete one. OnNavigatedTo fetches the list and maps each JSON item into a RecipientUser. A tap
 * may first run a remote check on the recipient, then copies the recipient's details into the
 * shared AppData.Order that the rate page created and opens the order page. A delete asks for
 * confirmation, calls the service and reloads the list by calling OnNavigatedTo again.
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
    public class Recipient2PageViewModel : ViewModelBase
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

        public DelegateCommand<RecipientUser> ItemTappedCommand { get; set; }

        public DelegateCommand<int?> CancelCommand { get; }

        public Recipient2PageViewModel(INavigationService navigationService, IPageDialogService dialogService) : 
            base(navigationService, dialogService)
        {
            Title = "Pilih Rekening Bank";
            AddCommand = new DelegateCommand(Add);
            ItemTappedCommand = new DelegateCommand<RecipientUser>(ItemTapped);
            CancelCommand = new DelegateCommand<int?>(Cancel);
        }

        /// <summary>
        /// Rejects inactive recipients, optionally confirms the recipient's details with the
        /// server, then fills the recipient fields of AppData.Order and opens OrderPage.
        /// </summary>
        async void ItemTapped(RecipientUser user)
        {
            if (user != null)
            {
                // Status 0 blocks selection; a missing status is mapped to 0 when the list is
                // loaded, so it blocks selection too.
                if (user.Status == 0)
                {
                    await DisplayAlertAsync("1", "152");
                    return;
                }

                // The remote check runs only for recipients with this exact combination; the
                // others go straight to filling the order.
                if (user.PaymentType == 2 && user.ApiType==0 && user.Mode == 0)
                {
                    using (UserDialogs.Instance.Loading("Check....", null, null, true))
                    {
                        var dataService = new Data3Service();
                        var result = await dataService.CheckQuickRecipient2Async(user.id);
                        if (result != null)
                        {
                            // On success, the returned name, bank, account and message are shown
                            // together. If the user confirms, the returned name replaces the
                            // recipient's name and an update is sent. A failed or null result, or
                            // a declined dialog, falls through with the existing values.
                            if (result.code == "0000")
                            {
                                var jObject = result.data as JObject;
                                var name = jObject["name"]?.ToString();
                                var bank = jObject["bank"]?.ToString();
                                var account = jObject["account"]?.ToString();
                                var message = jObject["message"]?.ToString();
                                var text = "Tên người nhận:"+ name+";\nNgân hàng:"+bank+";\nTài khoản:"+account+";\n"+message;
                                if (await DisplayAlertAsync("1", text,"128","129"))
                                {
                                    user.RecipientName = name;
                                    await dataService.UpdateQuickRecipient2Async(user.id);
                                }
                             
                            }
                        }
                    }
                }

                // With no order stored, the tap ends here without navigating.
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
                    await NavigationService.NavigateAsync("OrderPage");
                }
            }
        }

        async void Add()
        {
            await NavigationService.NavigateAsync("AddRecipient2Page");
        }
        
        /// <summary>
        /// Deletes a recipient by id after confirmation. On success the list is reloaded, and
        /// failures are shown as alerts.
        /// </summary>
        async void Cancel(int? id)
        {
            try
            {
                if (await DisplayAlertAsync("1", "Bạn có muốn xoá không?", "128", "129"))
                {
                    using (UserDialogs.Instance.Loading("讀取中....", null, null, true))
                    {
                        var id2 = id.Value;
                        var memberId = AppData.MemberID;
                        var loginToken = AppData.LoginToken;
                        var dataService = new Data3Service();
                        var result = await dataService.DelRecipientAsync(memberId, id2, loginToken,AppData.Version);
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                // Reloads by running the same fetch used on navigation, with null
                                // parameters.
                                OnNavigatedTo(null);
                            }
                            else
                            {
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
        /// Fetches the recipient list for AppData.PaymentType and replaces RecipientUsers with the
        /// mapped items; a failed code, a null result or an exception is shown as an alert instead.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                using (UserDialogs.Instance.Loading("Loading....", null, null, true))
                {
                    var dataService = new Data3Service();
                    var result = await dataService.LoadRecipient2ListAsync(AppData.PaymentType,AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var reocipientUsers = new List<RecipientUser>();
                            var array = result.data as JArray;
                            if (array != null)
                            {
                                foreach (var item in array)
                                {
                                    // The id and bank_id casts throw if those fields are missing,
                                    // which ends in the catch below. Missing status, api_type or
                                    // mode fields become 0 through Convert.ToInt32. PaymentType is
                                    // copied from AppData rather than read from the item.
                                    reocipientUsers.Add(new RecipientUser
                                    {
                                        id = (int) item["id"],
                                        BankID = (int)item["bank_id"],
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
                                        ApiType = Convert.ToInt32(item["api_type"]),
                                        Mode = Convert.ToInt32(item["mode"])
                                    });
                                }
                                // The list is replaced only when the data is an array. An empty
                                // array still clears the list and then prompts the user to add a
                                // recipient.
                                RecipientUsers = new ObservableCollection<RecipientUser>(reocipientUsers);
                                if (reocipientUsers.Count == 0)
                                {
                                    await DisplayAlertAsync("1", "Chú ý\nXin thêm thông tin người nhận");
                                    return;
                                }

                            }
                        }
                        else
                        {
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
                await DialogService.DisplayAlertAsync("錯誤", ex.Message, "確認");
            }
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            // Reads the order passed under the "Order" key before the page appears.
            order = (Order)parameters["Order"];
        }
    }
}
