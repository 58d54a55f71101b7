/*
 * Shows three lists of the member's messages (personal, push and active) and acts on a tapped
 * message. Each list has its own load method, which calls Data3Service with AppData.LoginToken. On
 * a "0000" reply, it turns the returned JSON array into Message objects and swaps in a new
 * collection. OnNavigatedTo starts all three loads. Tapping a message first reports it as read,
 * then branches on its Type: open a link, show an alert, record a promo click and go to payment,
 * or open a web page built from the message's id and MsgType.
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

namespace BelveVel.ViewModels.New.Philippines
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
        /// Each of the three lists is replaced wholesale by its load method rather than edited in
        /// place, and stays null until that method's first successful load.
        /// </summary>
        private ObservableCollection<Message> messages;

        public ObservableCollection<Message> Messages
        {
            get { return messages; }
            set { SetProperty(ref messages, value); }
        }

        private ObservableCollection<Message> pushMessages;

        public ObservableCollection<Message> PushMessages
        {
            get { return pushMessages; }
            set { SetProperty(ref pushMessages, value); }
        }

        private ObservableCollection<Message> activeMessages;

        public ObservableCollection<Message> ActiveMessages
        {
            get { return activeMessages; }
            set { SetProperty(ref activeMessages, value); }
        }

        public DelegateCommand<Message> ItemTappedCommand { get; set; }
        public DelegateCommand BackCommand { get; }
        public DelegateCommand PersonalCommand { get; }
        public DelegateCommand PushCommand { get; }

        /// <summary>
        /// Tab captions are fetched from the language table on every read, by fixed keys.
        /// </summary>
        public string Tab1 => Language.GetString("282");
        public string Tab2 => Language.GetString("283");
        public string Tab3 => Language.GetString("284");

        public MessagesPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            ItemTappedCommand = new DelegateCommand<Message>(ItemTapped);
            BackCommand = new DelegateCommand(Back);
            // Only the personal and push lists can be reloaded by command; the active list is
            // loaded only from OnNavigatedTo.
            PersonalCommand = new DelegateCommand(LoadPersonalMsg);
            PushCommand = new DelegateCommand(LoadPushMsg);
        }

        /// <summary>
        /// Pushes the page registered as PHPMainPage by name rather than popping back with
        /// GoBackAsync.
        /// </summary>
        private async void Back()
        {
            await NavigationService.NavigateAsync("PHPMainPage");
        }

        /// <summary>
        /// A null argument is ignored. Otherwise the message is reported as read before any branch
        /// runs, so even a tap that leads nowhere (a RATE message with no PromoId) still marks it
        /// read.
        /// </summary>
        private async void ItemTapped(Message msg)
        {
            if (msg != null)
            {
                Data3Service service = new Data3Service();
                // The reply to the read call is not inspected, so the branching below runs
                // whatever the server answers.
                await service.ReadMessageAsync(AppData.LoginToken, msg.MsgType, msg.id);

                // ToUpper makes the match case-insensitive, so "url", "Url" and "URL" all take
                // this branch. A null Type matches none of the named cases and falls through to
                // the web-page branch.
                if (msg.Type?.ToString().ToUpper() == "URL")
                {
                    await Launcher.OpenAsync(msg.Url);
                }
                else if (msg.Type?.ToString().ToUpper() == "MESSAGE")
                {
                    await DisplayAlertAsync(msg.Title, msg.Content);
                }
                else if (msg.Type?.ToString().ToUpper() == "RATE")
                {
                    // Without a PromoId, a RATE message does nothing beyond the read call: no
                    // click is recorded and no navigation happens.
                    if (msg.PromoId.HasValue)
                    {
                        await service.PromoClick(msg.PromoId.Value, AppData.DeviceID, AppData.LoginToken);
                        await NavigationService.NavigateAsync("PHPPaymentTypePage");
                    }
                }
                else
                {
                    // The message is addressed to the web page through shared AppData state rather
                    // than a navigation parameter. For example, base "B", token "T", id 5 and
                    // MsgType 2 give "B/T?id=5&type=2".
                    AppData.ViewURL = $"{AppData.PHPMessageUrl}/{AppData.LoginToken}?id={msg.id}&type={msg.MsgType}";

                    var result = await NavigationService.NavigateAsync("PHPWebPage");
                    // If the web page cannot be shown, the message's title and content are shown
                    // as an alert instead.
                    if (!result.Success)
                    {
                        await DisplayAlertAsync(msg.Title, msg.Content);
                    }
                }
            }
        }

        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            try
            {                
                // Each load is async void and is not awaited. The three start together and fill
                // their lists in whatever order they finish. This catch only sees what is thrown
                // before a load's first await; each load reports later failures itself.
                LoadPersonalMsg();
                LoadPushMsg();
                LoadActiveMsg();
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService,"Error",ex.Message,NavigationService);
            }
        }


        /// <summary>
        /// Builds the personal list. A null reply shows an alert, and a reply with any code other
        /// than "0000" leaves Messages as it was without telling the user.
        /// </summary>
        public async void LoadPersonalMsg()
        {
            try
            {
            // The loading indicator is disposed only when the using block ends, after the await
            // and the parsing, so it stays up for the whole request.
            using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                Data3Service service = new Data3Service();
                var result = await service.LoadPersonalMsgListAsync(AppData.LoginToken);

                if (result != null)
                {
                  
                    if(result.code == "0000")
                    {
                        // If data is not a JSON array, the cast yields null and the foreach
                        // throws; the catch below then reports it through ErrorNotice.
                        JArray jmsgs = result.data as JArray;
                        List<Message> msgs = new List<Message>();

                        foreach (JToken jmsg in jmsgs)
                        {
                            // The int casts throw when id, msg_type or status is missing or null,
                            // which aborts the whole list rather than skipping one item. The
                            // promo_id cast to int? gives null instead. IsRead is true only for
                            // status 1, so status 0 or 2 reads as unread.
                            Message msg = new Message()
                            {
                                id = (int)jmsg["id"],
                                Title = jmsg["title"]?.ToString(),
                                Content = jmsg["content"]?.ToString(),
                                CreateDate = jmsg["date"]?.ToString(),
                                MsgType = (int)jmsg["msg_type"],
                                Status = (int)jmsg["status"],
                                IsRead = (int)jmsg["status"] == 1,
                                Type = jmsg["type"]?.ToString(),
                                Url = jmsg["url"]?.ToString(),
                                PromoId = (int?)jmsg["promo_id"],
                            };
                            msgs.Add(msg);
                        }

                        // A fresh collection raises one property change for the bound list instead
                        // of one per added item.
                        Messages = new ObservableCollection<Message>(msgs);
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
                // Catches conversion and network failures thrown after the first await, which
                // OnNavigatedTo's catch cannot see.
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Mirrors LoadPersonalMsg for the push list, except that a null reply is reported through
        /// DialogService directly.
        /// </summary>
        public async void LoadPushMsg()
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                Data3Service service = new Data3Service();
                var result = await service.LoadPushMsgListAsync(AppData.LoginToken);

                if (result != null)
                {

                    if (result.code == "0000")
                    {
                        JArray jmsgs = result.data as JArray;
                        List<Message> msgs = new List<Message>();

                        foreach (JToken jmsg in jmsgs)
                        {
                            Message msg = new Message()
                            {
                                id = (int)jmsg["id"],
                                Title = jmsg["title"]?.ToString(),
                                Content = jmsg["content"]?.ToString(),
                                CreateDate = jmsg["date"]?.ToString(),
                                MsgType = (int)jmsg["msg_type"],
                                Status = (int)jmsg["status"],
                                IsRead = (int)jmsg["status"] == 1,
                                Type = jmsg["type"]?.ToString(),
                                Url = jmsg["url"]?.ToString(),
                                PromoId = (int?)jmsg["promo_id"],
                            };
                            msgs.Add(msg);
                        }

                        PushMessages = new ObservableCollection<Message>(msgs);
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
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

        /// <summary>
        /// Mirrors LoadPushMsg for the active list.
        /// </summary>
        public async void LoadActiveMsg()
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                Data3Service service = new Data3Service();

                var result = await service.LoadActiveMsgListAsync(AppData.LoginToken);

                if (result != null)
                {

                    if (result.code == "0000")
                    {
                        JArray jmsgs = result.data as JArray;
                        List<Message> msgs = new List<Message>();

                        foreach (JToken jmsg in jmsgs)
                        {
                            Message msg = new Message()
                            {
                                id = (int)jmsg["id"],
                                Title = jmsg["title"]?.ToString(),
                                Content = jmsg["content"]?.ToString(),
                                CreateDate = jmsg["date"]?.ToString(),
                                MsgType = (int)jmsg["msg_type"],
                                Status = (int)jmsg["status"],
                                IsRead = (int)jmsg["status"] == 1,
                                Type = jmsg["type"]?.ToString(),
                                Url = jmsg["url"]?.ToString(),
                                PromoId = (int?)jmsg["promo_id"],
                            };
                            msgs.Add(msg);
                        }

                        ActiveMessages = new ObservableCollection<Message>(msgs);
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
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService);
            }
        }

    }
}
