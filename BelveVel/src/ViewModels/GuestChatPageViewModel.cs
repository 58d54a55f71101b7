/*
 * Drives a guest customer-service chat. On construction it fetches the guest's conversation by
 * device ID and shows the newest ten logs in Messages. Text logs carrying sys_msg_q are skipped
 * and not counted, and older logs are parked in OldMessages. It also loads Q&A suggestion prompts.
 * A timer then polls every 12 seconds for logs newer than last_id and appends them until Destroy
 * sets the destroyed flag. Sending text, uploading a picked photo as Base64 and answering a chosen
 * Q&A suggestion locally all use one CustomerService instance with the doc_id and doc_no from the
 * first load, while the load-more command moves parked logs back ten at a time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Syncfusion.XForms.Chat;
using Xamarin.Essentials;
using Xamarin.Forms;

using Syncfusion.ListView.XForms;


using System.Collections.Generic;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Collections.ObjectModel;

namespace BelveVel.ViewModels
{
    public partial class GuestChatPageViewModel:ViewModelBase
    {
        /// <summary>
        /// Starts as Auto; LoadMoreMessages sets it to None once OldMessages is empty, and nothing
        /// in this class sets it back.
        /// </summary>
        public LoadMoreOption loadMoreBehavior = LoadMoreOption.Auto;
        /// <summary>
        /// Three suggestion groups filled by GetQandA with questions 1–5, 6–10 and 11 onward; each
        /// group becomes the Suggestions of its own "Q&amp;A" message.
        /// </summary>
        ChatSuggestions chatSuggestions;
        ChatSuggestions chatSuggestions2;
        ChatSuggestions chatSuggestions3;

        ObservableCollection<ISuggestion> suggestions ;
        ObservableCollection<ISuggestion> suggestions2 ;
        ObservableCollection<ISuggestion> suggestions3 ;

        /// <summary>
        /// Identify the guest's conversation; set from the GuestInput response and then passed to
        /// polling, sending and the Q&amp;A request. Until that response is handled they hold their
        /// defaults, 0 and null.
        /// </summary>
        int doc_id { get; set; }
        string doc_no { get; set; }

        /// <summary>
        /// The list shown in the chat; old_messages holds loaded entries beyond the first ten until
        /// load-more moves them over.
        /// </summary>
        private ObservableCollection<object> messages ;

        private ObservableCollection<object> old_messages ;

        private bool isBusy;

        /// <summary>
        /// Created here rather than taken from a page; in this class it is only used to scroll to
        /// the first message after the initial load.
        /// </summary>
        public SfChat sfChat;

        protected INavigationService NavigationService { get; set; }
        protected IPageDialogService DialogService { get; private set; }

        /// <summary>
        /// Raises the notification on every set, even when the value is unchanged; LoadMoreItems
        /// toggles it around each load.
        /// </summary>
        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                this.isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        public String TxtBack
        {
            get { return this.txtBack; }
            set { SetProperty(ref this.txtBack, value); }
        }

        public ICommand LoadMoreCommand { get; set; }

        public Command<object> doubleTappedCommand;

        public Command<object> DoubleTappedCommand
        {
            get { return doubleTappedCommand; }
            set { this.doubleTappedCommand = value; }
        }

        public Command<object> longPressedCommand;

        public Command<object> LongPressedCommand
        {
            get { return longPressedCommand; }
            set { this.longPressedCommand = value; }
        }

        public DelegateCommand<object> SendMessageCommand { get; set; }
        public DelegateCommand AttachmentCommand { get; set; }

        public DelegateCommand BackCommand { get; }


        public Command<object> suggestionItemSelectedCommand;
        public Command<object> SuggestionItemSelectedCommand
        {
            get { return suggestionItemSelectedCommand; }
            set { this.suggestionItemSelectedCommand = value; }
        }

        public ICommand ImageTappedCommand { get; set; }

        /// <summary>
        /// Highest message id already shown; each poll sends it so only newer logs return, and each
        /// non-empty poll raises it to the newest id received.
        /// </summary>
        int last_id {get;set;}

        CustomerService service = new CustomerService();

        /// <summary>
        /// Initialised from Language.GetString when the view model is built and exposed through
        /// TxtBack.
        /// </summary>
        public String txtBack = Language.GetString("281");

        public GuestChatPageViewModel(INavigationService navigationService, IPageDialogService dialogService) :base(navigationService,dialogService)
        {
            this.NavigationService = navigationService;
            this.DialogService = dialogService;

            sfChat = new SfChat();

            this.SendMessageCommand = new DelegateCommand<object>(SendMessage);
            this.ImageTappedCommand = new Command(ImageTapped);
            this.AttachmentCommand = new DelegateCommand(SendPhoto);
            this.DoubleTappedCommand = new Command<object>(MessageDoubleTapped);
            this.LoadMoreCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            LongPressedCommand = new Command<object>(MessageLongPressed);
            this.SuggestionItemSelectedCommand = new Command<object>(SuggestionItemSelectedCommandExt);

            this.BackCommand = new DelegateCommand(OnBack);


            // The collections and currentUser must exist before GenerateMessages runs, since it
            // adds to them and assigns currentUser as author of the guest's own logs; currentUser
            // has an empty name and avatar.
            messages = new ObservableCollection<object>();
            old_messages = new ObservableCollection<object>();
            currentUser = new Author() { Name = "", Avatar = "" };
            // Neither call blocks: GenerateMessages is async void and GetOwnerMessage only starts
            // a timer, so the constructor returns before the conversation is loaded and each poll
            // uses whatever doc_id and last_id are stored by then.
            GenerateMessages();

            GetOwnerMessage();

        }

        private async void OnBack()
        {
            await NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Set by Destroy and read by the polling timer, which stops at its next tick after this
        /// becomes true.
        /// </summary>
        bool destroyed;

        public override void Destroy()
        {
            destroyed = true;
        }


        private async void GetOwnerMessage()
        {
            // The timer runs until the page is destroyed. Every tick starts a fresh background
            // fetch, whether or not the previous one has finished.
            Device.StartTimer(TimeSpan.FromSeconds(12), () =>
            {
                // Returning false from the StartTimer callback stops the timer.
                if (destroyed) return false;
                Task.Run(async () => {
                // Asks for logs of this conversation newer than last_id; the response is only used
                // when it is a Result with code "0000".
                var r = await service.UpdateMessage(doc_id, last_id);
                    var result = r as Result;
                if (result != null && result.code == "0000")
                    {
                        // Parsing, the last_id update and all additions to Messages run on the
                        // main thread; a tick that fires before this runs still sends the previous
                        // last_id.
                        Device.BeginInvokeOnMainThread(() =>{
                            // result.data is serialised back to JSON and read as a MessageLog
                            // list, turning whatever object the service call returned into typed
                            // logs.
                            List<MessageLog> logs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<MessageLog>>(Newtonsoft.Json.JsonConvert.SerializeObject(result.data));
                        if (logs != null && logs.Count() > 0)
                        {
                            // Example: logs with ids 41, 43 and 42 set last_id to 43 and are then
                            // added in the order 43, 42, 41.
                            last_id = logs.OrderByDescending(c => c.id).FirstOrDefault().id;
                                logs = logs.OrderByDescending(c => c.id).ToList();
                            foreach (var message in logs)
                                {
                                // Every polled log is attributed to Helpdesk whatever its
                                // send_identity; image logs hold a file name that is joined to
                                // CustomerServiceUrl, "/Uploads/" and the log's doc_no to form the
                                // image source.
                                if (message.send_type == "image")
                                {
                                    ImageMessage m = new ImageMessage();

                                            m.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };
                                   
                                    m.Text = "";
                                    m.DateTime = message.send_time;
                                    m.Source = AppData.CustomerServiceUrl + "/Uploads/" + message.doc_no + "/" + message.message;
                                    Messages.Add(m);

                                }
                                        else
                                        {
                                            // Text containing a URL, as found by
                                            // Tool.GetUrlByString, becomes a HyperlinkMessage
                                            // carrying that URL; otherwise a plain TextMessage.
                                            var url = Tool.GetUrlByString(message.message);
                                            if (!string.IsNullOrEmpty(url))
                                            {
                                                HyperlinkMessage m = new HyperlinkMessage();

                                                m.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };

                                                m.Text = message.message;
                                                m.DateTime = message.send_time;
                                                m.Url = url;
                                                Messages.Add(m);
                                            }
                                            else
                                            {
                                                TextMessage m = new TextMessage();


                                                m.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };

                                                m.Text = message.message;
                                                m.DateTime = message.send_time;
                                                Messages.Add(m);
                                            }

                                        }
                                }
                            }

                        });


                        }
                    });
                // Returning true keeps the 12-second timer running; the background fetch started
                // above is not awaited before returning.
                return true;		
                
            });
        }

        /// <summary>
        /// Handles the chat's send action and expects obj to be SendMessageEventArgs; it only
        /// forwards the text to the service and adds nothing to Messages itself.
        /// </summary>
        private async void SendMessage(object obj)
        {
            SendMessageEventArgs args = obj as SendMessageEventArgs;

            // Text exactly equal to any loaded Q&A question, compared case-sensitively, is not
            // sent. For example, if CustQandA holds "Opening hours", sending exactly that returns
            // here.
            if (AppData.CustQandA != null && AppData.CustQandA.Any(c => c.question == args.Message.Text))
            {
                return;
            }

    
            // Text goes with a null image argument; SendPhoto uses the same call with empty text
            // and Base64 image data.
            await service.SendMessage(doc_id, doc_no, args.Message.Text, AppData.MemberName,null);
        }



        public ObservableCollection<object> Messages
        {
            get { return messages; }
            set { this.messages = value; }
        }

        public ObservableCollection<object> OldMessages
        {
            get { return old_messages; }
            set { this.old_messages = value; }
        }


        Author currentUser;
        public Author CurrentUser
        {
            get { return this.currentUser; }
            set
            {
                this.currentUser = value;
                this.RaisePropertyChanged("CurrentUser");
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event declared here and then the base class notification, so
        /// listeners of either receive the property name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            base.RaisePropertyChanged(propName);
        }

        /// <summary>
        /// It generates the message details for displaying messages
        /// </summary>
        private async void GenerateMessages()
        {
            // The loading dialog stays up for the whole fetch-and-build sequence, including
            // GetQandA, and closes when the using block is left.
            using (var msgLoading = UserDialogs.Instance.Loading("Loading....", null, null, true, null))
            {
                // Returns the guest's conversation document for this device and language, or a
                // Result with another code whose message is shown below.
                var r = await service.GuestInput(AppData.DeviceID,AppData.Language, "");
                var result = r as Result;
                if (result != null)
                    if (result.code == "0000")
                    {
                        Document documents = Newtonsoft.Json.JsonConvert.DeserializeObject<Document>(Newtonsoft.Json.JsonConvert.SerializeObject(result.data));
                        // Logs are sorted newest first, so count numbers them from the newest:
                        // counts 1–10 go to Messages and later ones to OldMessages.
                        List<Models.MessageLog> messages = documents.cust_service_message_log.OrderByDescending(c => c.id).ToList();
                        int count = 0;
                        doc_id = documents.id;
                        doc_no = documents.doc_no;
                        // last_id is the highest message id already shown; the poll passes it so
                        // only newer messages come back. An empty log list leaves it at zero.
                        last_id = messages.Count > 0 ? messages.Max(c => c.id) : 0;

                        // Awaited before the loop, so the Q&A prompts are added to Messages ahead
                        // of the conversation logs and CustQandA is filled before the loop runs.
                        await GetQandA();

                        foreach (var message in messages)
                        {
                        count++;
                        if (message.send_type == "image")
                        {
                            ImageMessage m = new ImageMessage();
                            // Only logs whose send_identity is "owner" show as Helpdesk; every
                            // other log is attributed to currentUser.
                            if (message.send_identity == "owner")
                            {
                                m.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };
                            }
                            else
                            {
                                m.Author = currentUser;
                            }
                            m.Text = "";
                            m.DateTime = message.send_time;
                            // The image URL is CustomerServiceUrl, "/Uploads/", the log's doc_no
                            // and the file name held in message, joined in that order.
                            m.Source = AppData.CustomerServiceUrl + "/Uploads/" + message.doc_no + "/" + message.message;
                            if (count <= 10)
                            {
                                Messages.Add(m);
                            }
                            else
                            {
                                OldMessages.Add(m);
                            }
                        }
                        else
                        {
                        
                                    // Text logs with a sys_msg_q value are not shown, and count is
                                    // stepped back so they take none of the ten visible slots.
                                    // Example: newest logs 1–12 where log 3 has sys_msg_q give
                                    // logs 1, 2 and 4–11 shown and log 12 parked in OldMessages.
                                    if (message.sys_msg_q.HasValue)
                                    {
                                        count--;
                                    }
                                    else
                                    {

                                var url = Tool.GetUrlByString(message.message);
                                if (!string.IsNullOrEmpty(url))
                                {
                                    HyperlinkMessage m1 = new HyperlinkMessage();

                                    if (message.send_identity == "owner")
                                    {
                                        m1.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };
                                    }
                                    else
                                    {
                                        m1.Author = currentUser;
                                    }

                                    m1.Text = message.message;
                                    m1.DateTime = message.send_time;
                                    m1.Url = url;
                                    if (count <= 10)
                                    {
                                        Messages.Add(m1);
                                    }
                                    else
                                    {
                                        OldMessages.Add(m1);
                                    }
                                }
                                else
                                    {
                                    TextMessage m = new TextMessage();

                                    if (message.send_identity == "owner")
                                    {
                                        m.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };
                                    }
                                    else
                                    {
                                        m.Author = currentUser;
                                    }

                                    m.Text = message.message;
                                    m.DateTime = message.send_time;
                                    if (count <= 10)
                                    {
                                        Messages.Add(m);
                                    }
                                    else
                                    {
                                        OldMessages.Add(m);
                                    }
                                    }
                                }
                        }
                    }
                }
                else {
                    // A Result with a code other than "0000" shows its own message;
                    // DisplayAlertAsync passes both strings through Language.GetString.
                    await DisplayAlertAsync("1", result.message);
                }
                else
            {
                // A response that is not a Result shows a generic error instead.
                await DisplayAlertAsync("1", "System Error");
            }

                // Messages[0] is the first Q&A prompt when GetQandA added one, otherwise the
                // newest shown log.
                if (Messages.Count > 0)
                    sfChat.ScrollToMessage(Messages[0]);
            }
        }

        /// <summary>
        /// Loads the Q&amp;A list for this conversation and needs doc_id, which GenerateMessages
        /// stores before calling it. On a failed call or an empty list CustQandA and Messages are
        /// left unchanged.
        /// </summary>
        public async Task GetQandA()
        {

            var r = await service.GetQandA(doc_id, AppData.Language);
            var result = r as Result;
            if (result != null)
                if (result.code == "0000")
                {
                    List<cust_question_and_answer> QandA = Newtonsoft.Json.JsonConvert.DeserializeObject<List<cust_question_and_answer>>(Newtonsoft.Json.JsonConvert.SerializeObject(result.data));
                    if (QandA != null && QandA.Count() > 0)
                    {

                        // Stored on AppData so SendMessage and SuggestionItemSelectedCommandExt
                        // can match text against the questions.
                        AppData.CustQandA = QandA;
                        chatSuggestions = new ChatSuggestions();
                        suggestions = new ObservableCollection<ISuggestion>();
                        chatSuggestions.Orientation = SuggestionsOrientation.Horizontal;


                        chatSuggestions2 = new ChatSuggestions();
                        suggestions2 = new ObservableCollection<ISuggestion>();
                        chatSuggestions2.Orientation = SuggestionsOrientation.Horizontal;

                        chatSuggestions3 = new ChatSuggestions();
                        suggestions3 = new ObservableCollection<ISuggestion>();
                        chatSuggestions3.Orientation = SuggestionsOrientation.Horizontal;

                        
                        // Questions are grouped by position as 1–5, 6–10 and all the rest.
                        // Example: 12 entries give groups of 5, 5 and 2, while 4 entries fill only
                        // the first group. Each entry adds one suggestion, so a question stored in
                        // several entries appears once per entry.
                        int count = 0;

                        foreach (var Question in AppData.CustQandA)
                        {
                            count++;
                            if (count <= 5)
                            {
                                suggestions.Add(new Suggestion(Question.question,"kefu.png"));
                            }
                            else if (count >= 6 && count <= 10)
                            {
                                suggestions2.Add(new Suggestion(Question.question,"kefu.png"));
                            }
                            else
                            {
                                suggestions3.Add(new Suggestion(Question.question, "kefu.png"));
                            }
                        }

                        chatSuggestions.Items = suggestions;
                        // The first prompt is always added because the list is non-empty; times
                        // use a fixed UTC+8 offset, and the second and third prompts are stamped
                        // one and two seconds later.
                        Messages.Add(new TextMessage
                        {
                            Author = new Author { Avatar = "logo2.png", Name = "Helpdesk" },
                            Text = "Q&A",
                            DateTime = DateTime.UtcNow.AddHours(8),
                            Suggestions = chatSuggestions
                        });



                        if (suggestions2.Count > 0)
                        {
                            chatSuggestions2.Items = suggestions2;
                            Messages.Add(new TextMessage

                            {
                                Author = new Author { Avatar = "logo2.png", Name = "Helpdesk" },
                                Text = "Q&A",
                                DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(1),
                                Suggestions = chatSuggestions2
                            });
                        }

                        if (suggestions3.Count > 0)
                        {
                            chatSuggestions3.Items = suggestions3;
                            Messages.Add(new TextMessage
                            {
                                Author = new Author { Avatar = "logo2.png", Name = "Helpdesk" },
                                Text = "Q&A",
                                DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(2),
                                Suggestions = chatSuggestions3
                            });
                        }
                    }
                }
        }

        /// <summary>
        /// Both title and message go through Language.GetString before display, with a single "Ok"
        /// button.
        /// </summary>
        public Task DisplayAlertAsync(string title, string message)
        {
            title = Language.GetString(title);
            message = Language.GetString(message);
            return this.DialogService.DisplayAlertAsync(title, message, "Ok");
        }

        #region Methods

        /// <summary>
        /// Always returns true, so the command never disables itself; running out of history is
        /// signalled through loadMoreBehavior instead.
        /// </summary>
        private bool CanLoadMoreItems(object obj)
        {
            int count = this.OldMessages.Count;

            return true;
        }

        /// <summary>
        /// Sets IsBusy, waits one second, then moves the next batch; any exception is swallowed and
        /// IsBusy is cleared in finally either way.
        /// </summary>
        private async void LoadMoreItems(object obj)
        {
            try
            {
                this.IsBusy = true;

                await Task.Delay(1000);
                this.LoadMoreMessages();
            }
            catch
            {

            }
            finally
            {
                this.IsBusy = false;
            }

        }

        /// <summary>
        /// Takes up to ten entries from the front of OldMessages, which holds older logs newest
        /// first, and inserts each at index 0 of messages. Because each goes in at the front,
        /// OldMessages items a, b, c end up as c, b, a ahead of the existing messages.
        /// </summary>
        private void LoadMoreMessages()
        {
            if (OldMessages.Count > 0)
            {
                var insertItems = new List<object>();

                for (int i = 1; i <= 10 && i <= OldMessages.Count; i++)
                {
                    var item = OldMessages[i-1];
                    this.messages.Insert(0, item);
                    insertItems.Add(item);
                }

                // Removal waits until after the loop so the indexes read above don't shift
                // mid-batch. Example: 23 parked entries move as 10, 10 and 3, and the fourth call
                // finds none and sets loadMoreBehavior to None.
                foreach(var insertCell in insertItems)
                {
                    OldMessages.Remove(insertCell);
                }
            }
            else
                loadMoreBehavior = LoadMoreOption.None;
        }

        private void MessageDoubleTapped(object args) { }

        private void MessageLongPressed(object args) { }

        /// <summary>
        /// Opens an image externally only when its source exposes a Uri value starting with "http";
        /// anything else is ignored, and the OpenAsync call is not awaited.
        /// </summary>
        private void ImageTapped(object args)
        {
            var tappedEventArgs = args as ImageTappedEventArgs;
            if (tappedEventArgs != null)
            {
                var val = tappedEventArgs.Message.Source.GetValue(UriImageSource.UriProperty);
                if (val != null && val.ToString().StartsWith("http"))
                {
                    Launcher.OpenAsync(val.ToString());
                }
            }
        }

        /// <summary>
        /// Picks a photo, shows it at once as the current user's message, then uploads it as
        /// Base64; if the picker yields no stream nothing is shown or sent.
        /// </summary>
        private async void SendPhoto()
        {
            Stream stream = null;

            // iOS goes through the IPicturePicker dependency service; other platforms use the
            // Media plugin, which is checked for photo-picking support and asked for a medium-size
            // image at quality 90.
            if (Device.RuntimePlatform == "iOS")
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {

                if (!CrossMedia.Current.IsPickPhotoSupported)
                {
                    await this.DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                    CompressionQuality = 90
                });

                if (file != null)
                {
                    stream = file.GetStream();
                }

            }

            if (stream != null)
            {

               
                using (var ms = new MemoryStream())
                {
                    // The stream is rewound before copying, which needs the picker's stream to be
                    // seekable.
                    stream.Position = 0;
                    stream.CopyTo(ms);

                if (ms != null)
                {
                    

                        // The bytes are kept rather than a stream: the image source's factory
                        // wraps them in a new MemoryStream on every request, so the image can be
                        // loaded repeatedly after the copy stream is disposed.
                        var MessageImageBytes = ms.ToArray();
                        ms.Close();
                        ms.Dispose();




                        ImageSource imageSource = new CustomStreamImageSource()
                    {
                        Key = "MessageImage",
                        Stream = (token) => Task.FromResult((Stream)new MemoryStream(MessageImageBytes))
                    };

                       
                        ImageMessage o = new ImageMessage();

                    o.Author = this.currentUser;
                        o.Text = "";
                        // Uses the same fixed UTC+8 offset as the Q&A and answer messages.
                        o.DateTime = DateTime.UtcNow.AddHours(8);
                        o.Source = imageSource;
                        messages.Add(o);

                        // The image is already in messages before this call and stays there
                        // whatever the call returns; text is empty and the image travels as
                        // Base64.
                        await service.SendMessage(doc_id, doc_no, "", AppData.MemberName, Convert.ToBase64String(MessageImageBytes));
                    


                    return;
                }
                }
            }
        }

        /// <summary>
        /// Answers a selected Q&amp;A suggestion locally without calling the service;
        /// HideAfterSelection is set false so the suggestions stay visible for further picks.
        /// </summary>
        public async void SuggestionItemSelectedCommandExt(object args)
        {
            var suggestionItemSelectedEventArgs = args as SuggestionItemSelectedEventArgs;
            suggestionItemSelectedEventArgs.HideAfterSelection = false;
            var data = suggestionItemSelectedEventArgs.SelectedItem as Suggestion;

            // Every CustQandA entry whose question equals the selected text is answered, in a_seq
            // order. Example: entries with a_seq 2 and 1 for one question add the a_seq 1 answer
            // first, then the a_seq 2 answer.
            foreach (var question in AppData.CustQandA.Where(c=> c.question == data.Text).OrderBy(c=>c.a_seq).ToList())
            {
                // An answer containing a URL becomes a HyperlinkMessage with that URL, otherwise a
                // TextMessage.
                var url = Tool.GetUrlByString(question.answer);

                if (string.IsNullOrEmpty(url))
                {

                    TextMessage m = new TextMessage();

                    m.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };

                    m.Text = question.answer;
                    m.DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(2);
                    Messages.Add(m);
                }
                else
                {
                    HyperlinkMessage m1 = new HyperlinkMessage();

                    m1.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };

                    m1.Text = question.answer;
                    m1.DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(3);
                    m1.Url = url;
                    Messages.Add(m1);
                }
                
                // An entry with an image_url also gets an ImageMessage, stamped at +4 seconds so
                // it follows the text stamped at +2 or +3.
                if (!string.IsNullOrEmpty(question.image_url))
                {

                    ImageMessage m2 = new ImageMessage();

                    m2.Author = new Author() { Name = "Helpdesk", Avatar = "logo2.png" };

                    m2.Text = "";
                    m2.DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(4);

                    m2.Source = question.image_url;
                    Messages.Add(m2);
                }
            }

        }


        #endregion

    }
}
