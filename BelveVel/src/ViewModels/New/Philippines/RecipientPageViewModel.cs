namespace BelveVel.ViewModels.New.Philippines
{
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
    using Xamarin.Forms;

    /// <summary>
    /// View model for choosing a saved recipient, which completes the recipient fields of
    /// AppData.Order before moving to the order page.
    /// </summary>
    public class RecipientPageViewModel : ViewModelBase
    {
        private Order order { get; set; }

        private RecipientUser itemListSelected;

        public RecipientUser ItemListSelected
        {
            get { return itemListSelected; }
            set { this.SetProperty(ref this.itemListSelected, value); }
        }
        private ObservableCollection<RecipientUser> recipientUsers;
        public ObservableCollection<RecipientUser> RecipientUsers
        {
            get { return recipientUsers; }
            set { this.SetProperty(ref this.recipientUsers, value); }
        }
        public DelegateCommand AddCommand { get; }

        public DelegateCommand<int?> DeleteCommand { get; }
        public DelegateCommand<RecipientUser> ItemTappedCommand { get; set; }
        public DelegateCommand BackCommand { get; }
        public RecipientPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
         : base(navigationService, dialogService)
        {
            this.Title = "Pilih Rekening Bank";
            this.AddCommand = new DelegateCommand(this.Add);

            this.ItemTappedCommand = new DelegateCommand<RecipientUser>(this.ItemTapped);

            this.DeleteCommand = new DelegateCommand<int?>(this.Delete);
            BackCommand = new DelegateCommand(this.OnBack);
        }

        private async void OnBack()
        {
            await NavigationService.NavigateAsync("PHPMainPage");
        }

        private async void ItemTapped(RecipientUser user)
        {
            if (user != null)
            {

                // Recipients with status 0 cannot be selected.
                if (user.Status == 0)
                {
                    await DisplayAlertAsync("1", "152");
                    return;

                }

                // When the page was opened from the main screen to update recipients, tapping does
                // nothing to the order.
                if (AppData.From == "UpdateRecipientFromMain")
                {
                    return;
                }

                // Records older than version 1 for payment types 1 or 2 must be updated first.
                // They are routed to the add page with From set to "Update1" and the id stored on
                // the order.
                if (user.Version < 1)
                {
                    if (user.PaymentType == 1 || user.PaymentType == 2)
                    {

                        AppData.From = "Update1";
                        if (AppData.Order != null)
                        {
                            AppData.Order.RecipientId = user.id;
                            await NavigationService.NavigateAsync("PHPAddRecipientPage");
                        }
                        else
                        {
                            await DisplayAlertAsync("1", "Order Error");
                        }

                        return;
                    }
                }

                // If there is no current order, the tap is silently ignored.
                if (AppData.Order != null)
                {
                    AppData.Order.RecipientId = user.id;
                    AppData.Order.BankAccount = user.BankAccount;
                    AppData.Order.BankName = user.BankName;
                    AppData.Order.BankID = user.BankID;
                    AppData.Order.RecipientName = user.RecipientName;
                    AppData.Order.RecipientID = user.RecipientID;
                    AppData.Order.RecipientPhone = user.Phone;
                    AppData.Order.Address = user.Address;
                    AppData.Order.Reson = user.ResonItem;
                    AppData.Order.Location = user.Location;
                    // The payment fields are copied from AppData again, so the order matches the
                    // current selection even if it changed after the order was built.
                    AppData.Order.PaymentMode = AppData.PaymentMode;
                    AppData.Order.PaymentType = AppData.PaymentType;
                    AppData.Order.PaymentLevel1 = AppData.PaymentLevel1;
                    AppData.Order.PaymentLevel2 = AppData.PaymentLevel2;


                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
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


            }
        }



        private async void Add()
        {

            // Payment types 4, 5 and 6 use a separate add-recipient page.
            if (AppData.PaymentType == 4 || AppData.PaymentType == 5 || AppData.PaymentType == 6)
            {
                await NavigationService.NavigateAsync("PHPAddNorlaTraUserPage");
            }
            else
            {
                await NavigationService.NavigateAsync("PHPAddRecipientPage");
            }
        }

        private async void Delete(int? id)
        {
            try
            {
                var r = await DisplayAlertAsync("1", "Delete or not?", "128", "129");

                if (r)
                {
                    using (UserDialogs.Instance.Loading("讀取中...."))
                    {

                        // id must not be null; otherwise .Value throws, and the exception is
                        // reported through ErrorNotice.
                        var oId = id.Value;
                        var mId = AppData.MemberID;
                        var ltoken = AppData.LoginToken;

                        var dataService = new Data3Service();
                        var result = await dataService.DelRecipientAsync(mId, oId, ltoken, AppData.Version);

                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                // After a successful delete, the list is reloaded by calling
                                // OnNavigatedTo with null parameters.
                                this.OnNavigatedTo(null);

                            }
                            else
                            {
                                await DisplayAlertAsync("1", result.message);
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
                await ErrorNotice.Notice(DialogService, "1", ex.Message, NavigationService);
            }
        }


        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                using (UserDialogs.Instance.Loading("Loading...."))
                {
                    var data = new Data3Service();

                    var result = await data.LoadRecipient3ListAsync(AppData.PaymentType, AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var recipients = new List<RecipientUser>();
                            // The list is replaced only when data is an array. Any other shape
                            // leaves the previous list as it was.
                            if (result.data is JArray jArray)
                            {
                                foreach (var item in jArray)
                                {

                                    recipients.Add(new RecipientUser()
                                    {

                                        id = (int)item["id"],
                                        BankAccount = item["bank_account"]?.ToString(),
                                        BankID = (int?)item["bank_id"],
                                        BankName = item["bank_name"]?.ToString(),
                                        RecipientName = item["name"]?.ToString(),
                                        login_token = item["login_token"]?.ToString(),
                                        Address = item["address"]?.ToString(),
                                        PaymentType = AppData.PaymentType,
                                        Phone = item["phone"]?.ToString(),
                                        RecipientID = item["recipient_id"]?.ToString(),

                                        Status = System.Convert.ToInt32(item["status"]),

                                        Location = item["location"]?.ToString(),

                                        ResonItem = item["reson"]?.ToString(),

                                        FixName = item["fix_name"]?.ToString(),

                                        FixStatus = (int)item["fix_status"],


                                        Version = (int)item["version"]

                                    });
                                }

                                this.RecipientUsers = new ObservableCollection<RecipientUser>(recipients);

                                if (recipients.Count == 0)
                                {
                                    await DisplayAlertAsync("1", "Please add recipient information");
                                }

                            }



                        }
                        else
                        {
                            await DisplayAlertAsync("Fail", result.message);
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
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);


            // Throws if parameters is null or the entry is not an Order. The reload done after a
            // delete calls only OnNavigatedTo, so it does not reach this.
            this.order = (Order)parameters["Order"];

        }

    }
}
