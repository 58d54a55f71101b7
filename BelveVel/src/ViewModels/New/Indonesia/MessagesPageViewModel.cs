/*
 * Loads and shows three lists of user messages (personal, push and active) and acts on a tapped
 * message according to its type. Each loader asks Data3Service for one list with the shared
 * AppData.LoginToken, maps the JSON array into Message objects and replaces the matching bound
 * collection. OnNavigatedTo starts all three loaders, and the Personal and Push commands rerun one
 * list each. A tap first reports the message as read, then opens a link, shows an alert, records a
 * promo click and opens the rate page, or shows the message in the web page.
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
using System.Text;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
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
        /// Personal message list bound to the first tab; LoadPersonalMsg replaces it as a whole
        /// rather than editing it.
        /// </summary>
        private ObservableCollection<Message> messages;

        public ObservableCollection<Message> Messages
        {
            get { return messages; }
            set { SetProperty(ref messages, value); }
        }

        /// <summary>
        /// Push message list; LoadPushMsg replaces it as a whole.
        /// </summary>
        private ObservableCollection<Message> pushMessages;
        public ObservableCollection<Message> PushMessages
        {
            get { return pushMessages; }
            set { SetProperty(ref pushMessages, value); }
        }
        /// <summary>
        /// Active message list; LoadActiveMsg replaces it as a whole.
        /// </summary>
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
        /// Tab captions are looked up in Language on every read, so a change of language shows the
        /// next time the binding reads them.
        /// </summary>
        public string Tab1
        {
            get
            {
                return Language.GetString("282");
            }
        }
        public string Tab2
        {
            get
            {
                return Language.GetString("283");
            }
        }
        public string Tab3
        {
            get
            {
                return Language.GetString("284");
            }
        }


        /// <summary>
        /// PersonalCommand and PushCommand reload only their own list; the active list is loaded
        /// only from OnNavigatedTo.
        /// </summary>
        public MessagesPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
           : base(navigationService, dialogService)
        {
            ItemTappedCommand = new DelegateCommand<Message>(ItemTapped);
            BackCommand = new DelegateCommand(Back);
            PersonalCommand = new DelegateCommand(LoadPersonalMsg);
            PushCommand = new DelegateCommand(LoadPushMsg);
        }

        /// <summary>
        /// A null message is ignored; otherwise the read report is awaited before any type
        /// handling, so a failing read call stops the tap from doing anything else.
        /// </summary>
        private async void ItemTapped(Message msg)
        {
            if (msg != null)
            {
                Data3Service service = new Data3Service();
                await service.ReadMessageAsync(AppData.LoginToken, msg.MsgType, msg.id);

                // Type is upper-cased before comparing, so "url" and "Url" both match; a null Type
                // fails every test and falls through to the web page branch.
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
                    // A RATE message without a promo id does nothing after the read report.
                    if (msg.PromoId.HasValue)
                    {
                        await service.PromoClick(msg.PromoId.Value, AppData.DeviceID, AppData.LoginToken);
                        await NavigationService.NavigateAsync("IDRRatePage");
                    }
                }
                else
                {
                    // With message id 42 and MsgType 2 the address becomes IDRMessageUrl + "/" +
                    // the login token + "?id=42&type=2"; the web page reads it from
                    // AppData.ViewURL.
                    AppData.ViewURL = string.Format(AppData.IDRMessageUrl + "/{0}?id={1}&type={2}", AppData.LoginToken, msg.id, msg.MsgType);
                    var result = await NavigationService.NavigateAsync("IDRWebPage");
                    // If the web page cannot be opened, the message title and content are shown in
                    // an alert instead.
                    if (!result.Success)
                    {
                        await DisplayAlertAsync(msg.Title, msg.Content);
                    }
                }
            }
        }
        /// <summary>
        /// Navigates forward to IDRMainPage rather than popping the current page.
        /// </summary>
        private async void Back()
        {
            await NavigationService.NavigateAsync("IDRMainPage");
        }

        /// <summary>
        /// The three loaders are async void and are not awaited, so they run side by side and each
        /// reports its own errors in its own catch. This try only sees exceptions thrown before a
        /// loader's first await.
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
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService );
            }
        }

        /// <summary>
        /// Public so PersonalCommand can call it as well as OnNavigatedTo.
        /// </summary>
        public async void LoadPersonalMsg()
        {
            try
            {
            // The loading indicator is disposed when the block exits, including when an exception
            // leaves it.
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service service = new Data3Service();
                var result = await service.LoadPersonalMsgListAsync(AppData.LoginToken);
                if (result != null)
                {
                    // Only code "0000" fills the list; any other code leaves Messages as it was
                    // and shows nothing.
                    if (result.code == "0000")
                    {
                        List<Message> msgs = new List<Message>();
                        var items = result.data as JArray;
                        foreach (var m in items)
                        {
                            // The int casts on id, msg_type and status throw when a field is
                            // missing, which ends the whole load in the catch below. promo_id uses
                            // a nullable cast, so a missing value gives null. IsRead is true only
                            // for status 1.
                            Message msg = new Message
                            {
                                id = (int)m["id"],
                                Title = m["title"]?.ToString(),
                                Content = m["content"]?.ToString(),
                                CreateDate = m["date"]?.ToString(),
                                MsgType = (int)m["msg_type"],
                                Status = (int)m["status"],
                                IsRead = (int)m["status"] == 1 ? true : false,
                                Type = m["type"]?.ToString(),
                                Url = m["url"]?.ToString(),
                                PromoId = (int?)m["promo_id"]
                            };

                            msgs.Add(msg);
                        }
                        // A new collection is assigned so that SetProperty raises the change and
                        // the list view rebinds.
                        Messages = new ObservableCollection<Message>(msgs);
                    }
                }
                else
                {
                    // Reached only when the service returned no result.
                    await DisplayAlertAsync("Gagal", result?.message);
                }
            }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService );
            }
        }
        /// <summary>
        /// Same mapping as LoadPersonalMsg, but it fills PushMessages and shows its alert through
        /// DialogService with an "Ok" button.
        /// </summary>
        public async void LoadPushMsg()
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service service = new Data3Service();
                var result = await service.LoadPushMsgListAsync(AppData.LoginToken);
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Message> msgs = new List<Message>();
                        var items = result.data as JArray;
                        foreach (var m in items)
                        {
                            Message msg = new Message
                            {
                                id = (int)m["id"],
                                Title = m["title"]?.ToString(),
                                Content = m["content"]?.ToString(),
                                CreateDate = m["date"]?.ToString(),
                                MsgType = (int)m["msg_type"],
                                Status = (int)m["status"],
                                IsRead = (int)m["status"] == 1 ? true : false,
                                Type = m["type"]?.ToString(),
                                Url = m["url"]?.ToString(),
                                PromoId = (int?)m["promo_id"]
                            };

                            msgs.Add(msg);
                        }
                        PushMessages= new ObservableCollection<Message>(msgs);
                    }
                }
                else
                {
                    await DialogService.DisplayAlertAsync("Gagal", result?.message, "Ok");
                }
            }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService );
            }
        }
        /// <summary>
        /// Same mapping as the other loaders, filling ActiveMessages; no command calls it, only
        /// OnNavigatedTo.
        /// </summary>
        public async void LoadActiveMsg()
        {
            try
            {
            using (UserDialogs.Instance.Loading("Loading...."))
            {
                Data3Service service = new Data3Service();
                var result = await service.LoadActiveMsgListAsync(AppData.LoginToken);
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        List<Message> msgs = new List<Message>();
                        var items = result.data as JArray;
                        foreach (var m in items)
                        {
                            Message msg = new Message
                            {
                                id = (int)m["id"],
                                Title = m["title"]?.ToString(),
                                Content = m["content"]?.ToString(),
                                CreateDate = m["date"]?.ToString(),
                                MsgType = (int)m["msg_type"],
                                Status = (int)m["status"],
                                IsRead = (int)m["status"] == 1 ? true : false,
                                Type = m["type"]?.ToString(),
                                Url = m["url"]?.ToString(),
                                PromoId = (int?)m["promo_id"]
                            };

                            msgs.Add(msg);
                        }
                        ActiveMessages = new ObservableCollection<Message>(msgs);
                    }
                }
                else
                {
                    await DialogService.DisplayAlertAsync("Gagal", result?.message, "Ok");
                }
            }
            }
            catch (Exception ex)
            {
                await ErrorNotice.Notice(DialogService, "Error", ex.Message, NavigationService );
            }
        }
    }
}
