/*
 * Loads the signed-in user's three message lists (personal, push and active) from Data3Service and
 * turns each JSON array into Message objects for the page's tabs. OnNavigatedTo starts all three
 * loads. The Personal and Push commands reload their own list on demand. ItemTappedCommand first
 * marks the tapped message as read on the server, then picks an action from the message's Type:
 * open a URL, show an alert, open the payment flow, or show a web page. Every call passes
 * AppData.LoginToken, so a user must already be signed in.
 */
using Newtonsoft.Json.Linq;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class MessagesPageViewModel : ViewModelBase
    {
        private Message itemListSelected;
        public Message ItemListSelected
        {
            get { return itemListSelected; }
            set { SetProperty(ref itemListSelected, value); }
        }

        /// <summary>
        /// Each list is swapped for a new collection on every successful load rather than edited in
        /// place, so SetProperty raises the change notification and the bound list picks up the new
        /// items.
        /// </summary>
        private ObservableCollection<Message> messages;
        public ObservableCollection<Message> Messages
        {
            get => messages;
            set => SetProperty(ref messages, value);
        }

        private ObservableCollection<Message> pushMessages;
        public  ObservableCollection<Message> PushMessages
        {
            get => pushMessages;
            set => SetProperty(ref pushMessages, value);
        }

        private ObservableCollection<Message> activeMessages;
        public ObservableCollection<Message> ActiveMessages
        {
            get => activeMessages;
            set => SetProperty(ref activeMessages, value);
        }

        /// <summary>
        /// Only the personal and push lists have reload commands; the active list is loaded only
        /// from OnNavigatedTo.
        /// </summary>
        public DelegateCommand<Message> ItemTappedCommand { get; set; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand PersonalCommand { get; }
        public DelegateCommand PushCommand { get; }

        /// <summary>
        /// The tab headers are looked up through Language on every get, so they follow whatever
        /// language Language currently holds.
        /// </summary>
        public string Tab1
        {
            get { return Language.GetString("282"); }
        }
        public string Tab2
        {
            get { return Language.GetString("283"); }
        }
        public string Tab3
        {
            get { return Language.GetString("284"); }
        }

        /// <summary>
        /// The commands are created here so they exist before the page binds to them; none of them
        /// has a CanExecute condition.
        /// </summary>
        public MessagesPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            ItemTappedCommand = new DelegateCommand<Message>(ItemTapped);
            BackCommand = new DelegateCommand(Back);
            PersonalCommand = new DelegateCommand(LoadPersonalMsg);
            PushCommand = new DelegateCommand(LoadPushMsg);
        }
        private async void Back()
        {
            await NavigationService.NavigateAsync("VNDMainPage");
        }

        /// <summary>
        /// A null message does nothing. Otherwise the read mark is sent first and awaited, so a
        /// failure in that call stops the method before any navigation or alert happens.
        /// </summary>
        private async void ItemTapped(Message msg) {

            if (msg != null) {

                Data3Service dataService = new Data3Service();
                await dataService.ReadMessageAsync(AppData.LoginToken, msg.MsgType, msg.id);

                // Type is upper-cased before comparing, so "url", "Url" and "URL" all match; a
                // null Type skips every named branch and falls to the web-page branch.
                if (msg.Type?.ToString().ToUpper() == "URL")
                {
                    await Xamarin.Essentials.Launcher.OpenAsync(msg.Url);
                }
                else if (msg.Type?.ToString().ToUpper() == "MESSAGE")
                {
                    await DisplayAlertAsync(msg.Title, msg.Content);
                }
                else if (msg.Type?.ToString().ToUpper() == "RATE")
                {
                    // A RATE message without a PromoId does nothing at all. With one, the promo
                    // click is recorded before the payment-type page opens.
                    if (msg.PromoId != null) {
                        await dataService.PromoClick((int)msg.PromoId, AppData.DeviceID, AppData.LoginToken);
                        await NavigationService.NavigateAsync("VNDPaymentTypePage");
                    }
                }
                else{
                    // The message id and MsgType go into the web page address, e.g. id 42 and
                    // MsgType 3 give ".../{token}?id=42&type=3" after AppData.VNDMessageUrl.
                    AppData.ViewURL = $"{AppData.VNDMessageUrl}/{AppData.LoginToken}?id={msg.id}&type={msg.MsgType}";
                    var Success = await NavigationService.NavigateAsync("VNDWebPage");
                    // If the web page cannot be opened, the message's own title and content are
                    // shown as a plain alert instead.
                    if (!Success.Success)
                    {
                        await DisplayAlertAsync(msg.Title, msg.Content);
                    }
                }
            }
        }

        /// <summary>
        /// The three loads are not awaited, so they run at the same time, each with its own loading
        /// dialog. Each one catches its own errors, because exceptions from an async void method
        /// after its first await do not reach this catch.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {
                LoadPersonalMsg();
                LoadPushMsg();
                LoadActiveMsg();
            }
            catch (System.Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Fetches the personal list and replaces Messages only when the service returns code
        /// "0000". Any other code leaves the list as it was and shows nothing; only a null result
        /// shows an alert.
        /// </summary>
        public async void LoadPersonalMsg() {
            try
            {
            // The loading dialog closes when this using block ends, including when an exception
            // leaves it.
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service dataService = new Data3Service();
                var result = await dataService.LoadPersonalMsgListAsync(AppData.LoginToken);

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Message> lstInfo = new List<Message>();

                        // If data is not a JSON array, the "as" gives null and the loop throws, so
                        // the user sees ErrorNotice instead of a list.
                        foreach (var data in result.data as JArray)
                        {
                            // The casts on id, msg_type and status throw if those keys are
                            // missing, which abandons the whole list. promo_id is cast to int? so
                            // it may be absent. A status of 1 marks the message as read.
                            Message message = new Message
                            {
                                id = (int)data["id"],
                                Title = data["title"]?.ToString(),
                                Content = data["content"]?.ToString(),
                                CreateDate = data["date"]?.ToString(),
                                MsgType = (int)data["msg_type"],
                                Status = (int)data["status"],
                                IsRead = ((int)data["status"]) == 1,
                                Type = data["type"]?.ToString(),
                                Url = data["url"]?.ToString(),
                                PromoId = (int?)data["promo_id"]
                            };

                            lstInfo.Add(message);
                        }

                        Messages = new ObservableCollection<Message>(lstInfo);
                    }
                }
                else
                {
                    await DisplayAlertAsync("Thất bại", "System Error");
                }
            }
            }
            catch (System.Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }


        /// <summary>
        /// Same steps as LoadPersonalMsg but on the push endpoint, filling PushMessages; a null
        /// result shows its alert through DialogService directly.
        /// </summary>
        public async void LoadPushMsg()
        {
            try
            {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service dataService = new Data3Service();
                var result = await dataService.LoadPushMsgListAsync(AppData.LoginToken);

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Message> lstInfo = new List<Message>();

                        foreach (var data in result.data as JArray)
                        {
                            Message message = new Message
                            {
                                id = (int)data["id"],
                                Title = data["title"]?.ToString(),
                                Content = data["content"]?.ToString(),
                                CreateDate = data["date"]?.ToString(),
                                MsgType = (int)data["msg_type"],
                                Status = (int)data["status"],
                                IsRead = ((int)data["status"]) == 1,
                                Type = data["type"]?.ToString(),
                                Url = data["url"]?.ToString(),
                                PromoId = (int?)data["promo_id"]
                            };

                            lstInfo.Add(message);
                        }

                        PushMessages = new ObservableCollection<Message>(lstInfo);
                    }
                }
                else
                {
                    await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
                }
            }
            }
            catch (System.Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
        /// <summary>
        /// Same steps as LoadPersonalMsg but on the active-message endpoint, filling
        /// ActiveMessages.
        /// </summary>
        public async void LoadActiveMsg()
        {
            try
            {
            using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service dataService = new Data3Service();
                var result = await dataService.LoadActiveMsgListAsync(AppData.LoginToken);

                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Message> lstInfo = new List<Message>();

                        foreach (var data in result.data as JArray)
                        {
                            Message message = new Message
                            {
                                id = (int)data["id"],
                                Title = data["title"]?.ToString(),
                                Content = data["content"]?.ToString(),
                                CreateDate = data["date"]?.ToString(),
                                MsgType = (int)data["msg_type"],
                                Status = (int)data["status"],
                                IsRead = ((int)data["status"]) == 1,
                                Type = data["type"]?.ToString(),
                                Url = data["url"]?.ToString(),
                                PromoId = (int?)data["promo_id"]
                            };

                            lstInfo.Add(message);
                        }

                        ActiveMessages = new ObservableCollection<Message>(lstInfo);
                    }
                }
                else
                {
                    await DialogService.DisplayAlertAsync("Gagal", "System Error", "Ok");
                }
            }
            }
            catch (System.Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }
    }
}
