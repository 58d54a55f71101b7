/*
 * Lists the user's saved recipients and lets the user pick one for the current order, add one or
 * delete one. OnNavigatedTo fetches the list with the login token, numbers the items from 1 and
 * replaces RecipientUsers. ItemTapped decides what to do from AppData.From and the recipient's
 * Version and Status. A version below 1 leads to the add page to update the entry, status 0 shows
 * an alert, and otherwise the details are copied onto AppData.Order before the order page. Cancel
 * deletes a recipient after confirmation and reloads the list by calling OnNavigatedTo(null).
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
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class RecipientPageViewModel : ViewModelBase
    {

        RecipientUser itemListSelected;
        public RecipientUser ItemListSelected
        {
            get { return itemListSelected; }
            set { SetProperty(ref itemListSelected, value); }
        }

        /// <summary>
        /// Replaced as a whole collection on each successful load rather than edited in place.
        /// </summary>
        System.Collections.ObjectModel.ObservableCollection<RecipientUser> recipientUsers;
        public System.Collections.ObjectModel.ObservableCollection<RecipientUser> RecipientUsers
        {
            get { return recipientUsers; }
            set { SetProperty(ref recipientUsers, value); }
        }


        public DelegateCommand AddCommand { get; }
        public DelegateCommand<int?> CancelCommand { get; }
        public DelegateCommand<RecipientUser> ItemTappedCommand { get; set; }

        public DelegateCommand BackCommand { get; set; }



        public RecipientPageViewModel(INavigationService navigationService,
                                      IPageDialogService dialogService): base(navigationService, dialogService)
        {
            Title = "Kembali";
            AddCommand = new DelegateCommand(Add);
            ItemTappedCommand = new DelegateCommand<RecipientUser>(ItemTapped);
            CancelCommand = new DelegateCommand<int?>(Cancel);
            BackCommand = new DelegateCommand(Back);
        }

        private async void Back()
        {
            await NavigationService.NavigateAsync("IDRMainPage");
        }

        /// <summary>
        /// A null user does nothing. The checks run in order: the From guard first, then Version,
        /// then Status, so an old-version recipient goes to the update flow even if its status is
        /// 0.
        /// </summary>
        private async void ItemTapped(RecipientUser user)
        {
            if (user != null)
            {

                // When AppData.From is "UpdateRecipientFromMain", taps are ignored.
                if(AppData.From == "UpdateRecipientFromMain")
                {
                    return;
                }

                // A Version below 1 sets AppData.From to "Update1" and stores only the recipient
                // id on the order before opening the add page. This needs an existing
                // AppData.Order.
                if (user.Version < 1)
                {
                    AppData.From = "Update1";
                    if(AppData.Order != null)
                    {
                        AppData.Order.RecipientId = user.id;
                        await NavigationService.NavigateAsync("IDRAddRecipientPage");
                    }
                    else
                    {  
                        await DisplayAlertAsync("1", "Order Error");
                    }
                    return;
                }

                if (user.Status == 0)
                {
                    await DisplayAlertAsync("1", "152");
                    return;
                }

                // With no AppData.Order, a valid tap copies nothing and stays on this page.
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

                    // Same navigation rule as elsewhere: absolute on iOS unless the major version
                    // is 12, relative otherwise.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        if (Xamarin.Essentials.DeviceInfo.Version.Major == 12)
                        {
                            await NavigationService.NavigateAsync("IDROrderPage");
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("/IDROrderPage");
                        }
                    }
                    else
                    {
                        await NavigationService.NavigateAsync("IDROrderPage");
                    }
                }
            }
        }

        private async void Add()
        {
            await NavigationService.NavigateAsync("IDRAddRecipientPage");
        }

        /// <summary>
        /// Sends AppData.Version with the delete request. On code "0000" the list is reloaded
        /// through OnNavigatedTo, which does not read its parameters itself and only passes them to
        /// the base.
        /// </summary>
        private async void Cancel(int? id)
        {
            try
            {
                if (await DisplayAlertAsync("1", "Delete or not?", "128", "129"))
                {
                    using (UserDialogs.Instance.Loading("讀取中...."))
                    {

                        var recipientID = (int)id;
                        var memberID = AppData.MemberID;
                        var loginToken = AppData.LoginToken;

                        var service = new Data3Service();
                        var result = await service.DelRecipientAsync(memberID, recipientID, loginToken, AppData.Version);
                        if (result != null)
                        {
                            if (result.code == "0000")
                            {
                                OnNavigatedTo(null);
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
                    var service = new DataService();
                    var result = await service.LoadRecipientListAsync(AppData.LoginToken);
                    if (result != null)
                    {
                        if (result.code == "0000")
                        {
                            var list = new List<RecipientUser>();
                            var items = result.data as JArray;
                            // If data is not a JArray, RecipientUsers keeps its previous contents.
                            if (items != null)
                            {
                                // index numbers items from 1 in the order the server returns them.
                                int i = 1;
                                foreach (var item in items)
                                {
                                    // Casts such as (int)item["id"] and (int)item["version"] throw
                                    // when the field is missing or null, which aborts the whole
                                    // load into the catch. BankID is cast to int?, so a null there
                                    // is accepted.
                                    list.Add(new RecipientUser()
                                    {
                                        index = i,
                                        id = (int)item["id"],
                                        BankAccount = item["BankAccount"]?.ToString(),
                                        BankName = item["BankName"]?.ToString(),
                                        RecipientName = item["RecipientName"]?.ToString(),
                                        login_token = item["login_token"]?.ToString(),
                                        BankID = (int?)item["BankID"],
                                        RecipientID = item["RecipientID"]?.ToString(),
                                        Phone = item["Phone"]?.ToString(),
                                        Address = item["Address"]?.ToString(),
                                        ResonItem = item["Reson"]?.ToString(),
                                        Location = item["Location"]?.ToString(),
                                        Status = Convert.ToInt32(item["status"]),
                                        Version = (int)item["version"],
                                    });

                                    i++;
                                }


                                // Assigned before the empty check, so an empty result clears the
                                // shown list before the hint to add a recipient appears.
                                RecipientUsers = new System.Collections.ObjectModel.ObservableCollection<RecipientUser>(list);
                                if (list.Count == 0)
                                {
                                    await DisplayAlertAsync("1", "Tambah penerima baru di kanan atas");
                                    return;
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlertAsync("Gagal", result.message);
                            return;
                        }
                    }
                    else
                    {
                        await DisplayAlertAsync("Gagal", "System Error");
                    }
                }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "1", ex.Message, NavigationService);
            }


        }

        Order order { get; set; }

        /// <summary>
        /// Runs before OnNavigatedTo. The cast accepts a null value but throws if the "Order"
        /// parameter holds another type.
        /// </summary>
        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);
            order = (Order)parameters["Order"];
        }
    }
}
