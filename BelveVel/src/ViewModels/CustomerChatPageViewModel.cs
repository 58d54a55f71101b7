/*
 * Runs a customer-service chat screen: it loads the customer's service document and its message
 * history, shows the newest ten entries and holds the rest back for paging, and adds Q&A
 * suggestion cards built from the document's question list. It then polls for replies newer than
 * the highest known message id and appends them, sends typed text and picked photos through
 * CustomerService, and posts canned answers when a suggestion is tapped. GenerateMessages must set
 * doc_id, doc_no and last_id before the other service calls use them. Messages is the visible list
 * and OldMessages feeds it on demand, with later entries added by polling, sending and
 * suggestions.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Chat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Xamarin.Forms.Device;

namespace BelveVel.ViewModels
{
    public partial class CustomerChatPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Service document id, set from the loaded document in GenerateMessages and passed to
        /// every later service call.
        /// </summary>
        private int doc_id { get; set; }
        /// <summary>
        /// Document number, set with doc_id in GenerateMessages and sent along with each outgoing
        /// message.
        /// </summary>
        private string doc_no { get; set; }
        /// <summary>
        /// Highest message id seen so far. GenerateMessages sets it from the history and each
        /// successful poll raises it, so the next poll asks only for newer entries.
        /// </summary>
        private int last_id { get; set; }
        protected INavigationService NavigationService { get; set; }

        protected IPageDialogService DialogService { get; private set; }
        /// <summary>
        /// Up to three suggestion cards are built in GetQandA, holding questions 1–5, 6–10 and 11
        /// onward.
        /// </summary>
        private ChatSuggestions chatSuggestions;
        private ChatSuggestions chatSuggestions2;
        private ChatSuggestions chatSuggestions3;
        private bool isBusy;
        /// <summary>
        ///  Gets or sets a boolean value indicating whether the application is busy or not.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                isBusy = value;
                this.RaisePropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether new messages should be loaded dynamically.
        /// </summary>
        public LoadMoreOption loadMoreBehavior = LoadMoreOption.Auto;

        /// <summary>
        /// Gets or sets a command that will be called when user scrolls to the end of the chat.
        /// </summary>
        public ICommand LoadMoreCommand { get; set; }
        /// <summary>
        /// Item lists behind the three suggestion cards, recreated on each successful GetQandA
        /// call.
        /// </summary>
        private ObservableCollection<ISuggestion> suggestions;
        private ObservableCollection<ISuggestion> suggestions2;
        private ObservableCollection<ISuggestion> suggestions3;
        /// <summary>
        /// Backing list for Messages, the entries currently shown. Polling, sending and suggestion
        /// handling append to it, and paging inserts at its front.
        /// </summary>
        private ObservableCollection<object> messages;
        /// <summary>
        /// Backing list for OldMessages: history entries past the tenth displayable one, newest
        /// first, waiting to be paged in.
        /// </summary>
        private ObservableCollection<object> old_messages;
        /// <summary>
        /// Created in the constructor. This view model uses it only for ScrollToMessage after the
        /// history loads.
        /// </summary>
        public SfChat sfChat;
        public Command<object> doubleTappedCommand;
        public Command<object> DoubleTappedCommand
        {
            get => doubleTappedCommand;
            set { doubleTappedCommand = value; }
        }
        /// <summary>
        /// Gets or sets the command that will be called when a message is long pressed.
        /// </summary>
        public Command<object> longPressedCommand;
        public Command<object> LongPressedCommand
        {
            get => longPressedCommand;
            set { longPressedCommand = value; }
        }
        public DelegateCommand<object> SendMessageCommand { get; set; }
        public DelegateCommand AttachmentCommand { get; set; }
        public DelegateCommand BackCommand { get; }

        /// <summary>
        /// Gets or sets the command that will be called when a suggestion is selected.
        /// </summary>

        public Command<object> suggestionItemSelectedCommand;
        public Command<object> SuggestionItemSelectedCommand
        {
            get => suggestionItemSelectedCommand;
            set { suggestionItemSelectedCommand = value; }
        }
        /// <summary>
        /// Gets or sets the command that will be called when an image is tapped.
        /// </summary>
        public ICommand ImageTappedCommand { get; set; }
        /// <summary>
        /// Author object for the customer's own messages. History entries not sent by "owner" and
        /// picked photos share this one instance.
        /// </summary>
        private Author currentUser;


        /// <summary>
        ///  Gets or sets a collection of messages.
        /// </summary>
        public ObservableCollection<object> Messages
        {
            get { return messages; }
            set { messages = value; }
        }
        /// <summary>
        ///  Gets or sets a collection of old messages.
        /// </summary>
        public ObservableCollection<object> OldMessages
        {
            get { return old_messages; }
            set { old_messages = value; }
        }
        /// <summary>
        /// Gets the current user.
        /// </summary>
        public Author CurrentUser
        {
            get { return currentUser; }
            set
            {
                currentUser = value;
                RaisePropertyChanged("CurrentUser");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises this class's own PropertyChanged event first and then the base class
        /// notification, so listeners on either event see the change.
        /// </summary>
        public void RaisePropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            base.RaisePropertyChanged(propName);
        }
        /// <summary>
        /// Created with the view model and used for every service call here: load, Q&amp;A, send
        /// and poll.
        /// </summary>
        CustomerService service = new CustomerService();

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomerChatPageViewModel"/> class.
        /// </summary>
        public CustomerChatPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            // Keeps its own copies of the navigation and dialog services; OnBack and
            // DisplayAlertAsync use them.
            this.NavigationService = navigationService;
            DialogService = dialogService;
            // GenerateMessages later scrolls this SfChat instance to the first visible message.
            sfChat = new SfChat();


            this.SendMessageCommand = new DelegateCommand<object>(this.SendMessage);
            this.ImageTappedCommand = new Command(ImageTapped);
            this.AttachmentCommand = new DelegateCommand(SendPhoto);
            this.DoubleTappedCommand = new Command<object>(MessageDoubleTapped);
            // CanLoadMoreItems returns true for every argument, so the load-more command is never
            // disabled. LoadMoreMessages does the real emptiness check.
            this.LoadMoreCommand = new Command<object>(LoadMoreItems, CanLoadMoreItems);
            this.LongPressedCommand = new Command<object>(this.MessageLongPressed);
            this.SuggestionItemSelectedCommand = new Command<object>(this.SuggestionItemSelectedCommandExt);



            BackCommand = new DelegateCommand(OnBack);

            // Both lists must exist before GenerateMessages and GetQandA add to them, because
            // those methods run next.
            this.messages = new ObservableCollection<object>();
            this.old_messages = new ObservableCollection<object>();
            // Name and Avatar are empty strings; the customer's messages show this author as it
            // is.
            this.currentUser = new Author { Name =  "", Avatar = "" };
            // GenerateMessages and GetOwnerMessage are async void and are not awaited.
            // GenerateMessages runs up to its first await, then the poll timer starts, and the
            // constructor returns before the history arrives.
            GenerateMessages();
            this.GetOwnerMessage();
        }

        private async void OnBack()
        {
            await NavigationService.GoBackAsync();
        }

        private bool destroyed;

        /// <summary>
        /// Only sets the flag that the poll timer checks, so polling stops at the next tick after
        /// the page is destroyed.
        /// </summary>
        public override void Destroy()
        {
            destroyed = true;
        }

        private async void GetOwnerMessage()
        {
            // Polls every 12 seconds for replies newer than last_id, until the page is destroyed.
            // The first tick can fire before GenerateMessages has set doc_id and last_id, and then
            // it polls with their default of 0.
            Device.StartTimer(TimeSpan.FromSeconds(12), () =>
            {
                // Returning false tells Device.StartTimer to stop, so no further ticks run after
                // Destroy.
                if (destroyed) return false;
                // The request runs on a worker thread, and the timer does not wait for it. If a
                // request takes longer than 12 seconds, two polls can be in flight at once.
                Task.Run(async () =>
                {

                    Result result = await service.UpdateMessage(doc_id, last_id);
                    if (result != null && result.code == "0000")
                    {
                        // Appending to Messages and updating last_id happen on the main thread,
                        // the thread the chat list is bound to.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // result.data is serialized back to JSON and read as a typed
                            // MessageLog list, because the service result carries it untyped.
                            List<MessageLog> item = JsonConvert.DeserializeObject<List<MessageLog>>(JsonConvert.SerializeObject(result.data));
                            if (item != null && item.Count() > 0)
                            {
                                // Example: a poll returning ids 41, 43 and 42 sets last_id to 43,
                                // so the next poll asks from 43 onward.
                                last_id = item.OrderByDescending(c => c.id).FirstOrDefault().id;
                                // New entries are appended newest-first. With ids 41–43 they are
                                // added as 43, 42, 41.
                                item = item.OrderByDescending(c => c.id).ToList();
                                foreach (MessageLog m in item)
                                {

                                    // Every polled entry gets the fixed owner author.
                                    // send_identity is not read here, unlike in GenerateMessages.
                                    if (m.send_type == "image")
                                    {
                                        ImageMessage messageBase = new ImageMessage
                                        {
                                            Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                                            Text = "",
                                            DateTime = m.send_time,
                                            Source = AppData.CustomerServiceUrl + "/Uploads/" + m.doc_no + "/" + m.message
                                        };
                                        this.Messages.Add(messageBase);
                                    }
                                    else
                                    {
                                        // Any text containing a URL that Tool.GetUrlByString finds
                                        // becomes a hyperlink message. All other text becomes a
                                        // plain text message.
                                        string url = Tool.GetUrlByString(m.message);
                                        if (!string.IsNullOrEmpty(url))
                                        {
                                            HyperlinkMessage messageBase = new HyperlinkMessage
                                            {
                                                Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                                                Text = m.message,
                                                DateTime = m.send_time,
                                                Url = url
                                            }; this.Messages.Add(messageBase);
                                        }
                                        else
                                        {
                                            TextMessage messageBase = new TextMessage
                                            {
                                                Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                                                Text = m.message,
                                                DateTime = m.send_time
                                            };

                                            this.Messages.Add(messageBase);

                                        }

                                    }
                                }

                            }
                        });
                    }

                });
                return true;// True = Repeat again, False = Stop the timer

            });

        }

        private async void SendMessage(object obj)
        {
            // If the text exactly matches a loaded Q&A question, it is treated as a suggestion tap
            // and nothing goes to the service. SuggestionItemSelectedCommandExt posts the answers
            // instead.
            SendMessageEventArgs arg = obj as SendMessageEventArgs;
            if (AppData.CustQandA != null &&
                AppData.CustQandA.Any(c => c.question == arg.Message.Text))
                return;

            // The last argument is null for text. SendPhoto passes the image there as Base64 with
            // empty text.
            await service.SendMessage(doc_id, doc_no,
                                      arg.Message.Text,
                                      AppData.MemberName,
                                      null);

        }


        private async void GenerateMessages()
        {
            using (UserDialogs.Instance.Loading("Loading...."))
            {


                // Requests the member's service document together with its full message log. The
                // empty second argument is passed as is.
                Result result = await service.CustomerInput(AppData.MemberID, "");
                if (result != null)
                {
                    if (result.code == "0000")
                    {
                        Document item = JsonConvert.DeserializeObject<Document>(JsonConvert.SerializeObject(result.data));
                        // Sorting the log by id, highest first, makes the first ten displayable
                        // entries the newest ones.
                        List<MessageLog> messages = item.cust_service_message_log.OrderByDescending(c => c.id).ToList();
                        int count = 0;
                        this.doc_id = item.id;
                        this.doc_no = item.doc_no;
                        // An empty log leaves last_id at 0, so a document with no messages still
                        // loads the Q&A.
                        this.last_id = item.cust_service_message_log.Select(c => c.id).DefaultIfEmpty(0).Max();
                        // GetQandA needs doc_id, which was just set. It is awaited first, so any
                        // Q&A cards are in Messages before the history entries.
                        await GetQandA();
                        foreach (MessageLog m in messages)
                        {

                            // count numbers displayable entries only. Entries 1–10 go to Messages
                            // and the rest go to OldMessages for paging.
                            count++;
                            if (m.send_type == "image")
                            {
                                ImageMessage messageBase = new ImageMessage
                                {
                                    Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                                    Text = "",
                                    DateTime = m.send_time,
                                    Source = AppData.CustomerServiceUrl + "/Uploads/" + m.doc_no + "/" + m.message
                                };
                                // Owner entries get the fixed owner author, and all other
                                // identities share currentUser.
                                if (m.send_identity == "owner")
                                {
                                    messageBase.Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" };
                                }
                                else
                                {
                                    messageBase.Author = this.currentUser;
                                }
                                if (count <= 10)
                                {
                                    this.Messages.Add(messageBase);
                                }
                                else
                                {
                                    this.OldMessages.Add(messageBase);
                                }
                                
                            }
                            else
                            {
                                // Text entries with a sys_msg_q value are not shown. Undoing the
                                // increment keeps them out of the ten-entry limit. Example: if the
                                // third-newest entry is one of them, the eleventh-newest
                                // displayable entry still lands in Messages. Image entries skip
                                // this check.
                                if (m.sys_msg_q != null)
                                {
                                    count--;
                                    continue;
                                }
                                string url = Tool.GetUrlByString(m.message);
                                if (!string.IsNullOrEmpty(url))
                                {
                                    HyperlinkMessage messageBase = new HyperlinkMessage
                                    {
                                        Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                                        Text = m.message,
                                        DateTime = m.send_time,
                                        Url = url
                                    };
                                    if (m.send_identity == "owner")
                                    {
                                        messageBase.Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" };
                                    }
                                    else
                                    {
                                        messageBase.Author = this.currentUser;
                                    }
                                   
                                    if (count <= 10)
                                    {
                                        this.Messages.Add(messageBase);
                                    }
                                    else
                                    {
                                        this.OldMessages.Add(messageBase);
                                    }
                                }
                                else
                                {
                                    TextMessage messageBase = new TextMessage
                                    {
                                        Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                                        Text = m.message,
                                        DateTime = m.send_time
                                    };
                                    if (m.send_identity == "owner")
                                    {
                                        messageBase.Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" };
                                    }
                                    else
                                    {
                                        messageBase.Author = this.currentUser;
                                    }
                                    if (count <= 10)
                                    {
                                        this.Messages.Add(messageBase);
                                    }
                                    else
                                    {
                                        this.OldMessages.Add(messageBase);
                                    }
                                }

                            }
                        }
                    }
                    else
                    {
                        // Shows the service's message, translated via DisplayAlertAsync. Messages
                        // keeps whatever was added before this point.
                        await DisplayAlertAsync("1", result.message);
                    }
                }
                else
                {
                    // A null result means no response was parsed, and a generic error is shown
                    // instead.
                    await DisplayAlertAsync("1", "System Error");
                }

                // After a successful load, Messages[0] is the first Q&A card if any were made,
                // otherwise the newest history entry.
                if (this.Messages.Count > 0)
                {
                    sfChat.ScrollToMessage(this.Messages[0]);
                }
            }
        }

        /// <summary>
        /// Loads the document's question list and turns its questions into up to three horizontal
        /// suggestion cards in Messages. When the result is null, has another code, or the list is
        /// empty, nothing is added and AppData.CustQandA keeps its earlier value.
        /// </summary>
        public async Task GetQandA()
        {
            Result result = await service.GetQandA(doc_id, AppData.Language);
            if (result != null)
            {
                if (result.code == "0000")
                {
                    List<cust_question_and_answer> cust_questions = JsonConvert.DeserializeObject<List<cust_question_and_answer>>(JsonConvert.SerializeObject(result.data));
                    if (cust_questions != null && cust_questions.Count() > 0)
                    {
                        // Stored globally, because SendMessage and
                        // SuggestionItemSelectedCommandExt look questions and answers up here.
                        AppData.CustQandA = cust_questions;

                        chatSuggestions = new ChatSuggestions();
                        suggestions = new ObservableCollection<ISuggestion>();
                        chatSuggestions.Orientation = SuggestionsOrientation.Horizontal;

                        chatSuggestions2 = new ChatSuggestions();
                        suggestions2 = new ObservableCollection<ISuggestion>();
                        chatSuggestions2.Orientation = SuggestionsOrientation.Horizontal;

                        chatSuggestions3 = new ChatSuggestions();
                        suggestions3 = new ObservableCollection<ISuggestion>();
                        chatSuggestions3.Orientation = SuggestionsOrientation.Horizontal;

                        // i counts questions from 1. Example with 12 questions: 1–5 go to the
                        // first card, 6–10 to the second and 11–12 to the third. The third card
                        // has no upper limit.
                        int i = 0;
                        foreach (cust_question_and_answer c in AppData.CustQandA)
                        {
                            i++;
                            if (i <= 5)
                            {
                                suggestions.Add(new Suggestion(c.question, "kefu.png"));
                            }
                            else if (i >= 6 && i <= 10)
                            {
                                suggestions2.Add(new Suggestion(c.question, "kefu.png"));
                            }
                            else
                            {
                                suggestions3.Add(new Suggestion(c.question, "kefu.png"));
                            }
                        }

                        chatSuggestions.Items = suggestions;
                        // The first card is added whenever the list is non-empty. Its timestamp is
                        // UTC plus 8 hours, as used for all locally created entries here.
                        Messages.Add(new TextMessage
                        {
                            Author = new Author { Avatar = "logo2.png", Name = "Brightmoor" },
                            Text = "Q&A",
                            DateTime = DateTime.UtcNow.AddHours(8),
                            Suggestions = chatSuggestions
                        });

                        // The second and third cards are added only when they hold items, and they
                        // are stamped one and two seconds after the first.
                        if (suggestions2.Count > 0)
                        {
                            chatSuggestions2.Items = suggestions2;
                            Messages.Add(new TextMessage
                            {
                                Author = new Author { Avatar = "logo2.png", Name = "Brightmoor" },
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
                                Author = new Author { Avatar = "logo2.png", Name = "Brightmoor" },
                                Text = "Q&A",
                                DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(2),
                                Suggestions = chatSuggestions3
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Title and message are both looked up through Language.GetString before display, so
        /// callers pass lookup keys such as "1" rather than final text.
        /// </summary>
        public Task DisplayAlertAsync(string title, string message)
        {
            title = Language.GetString(title);
            message = Language.GetString(message);
            return DialogService.DisplayAlertAsync(title, message, "Ok");
        }
        #region LoadMore
        /// <summary>
        /// Triggers when LoadMoreCommand called.
        /// </summary>
        /// <param name="obj">The parameter is null</param>
        private bool CanLoadMoreItems(object obj)
        {
            int count = this.OldMessages.Count;

            return true;
        }
        /// <summary>
        /// Shows the busy indicator for a fixed one-second delay, then moves a page from
        /// OldMessages into Messages. Exceptions are swallowed, and finally always clears IsBusy.
        /// </summary>
        private async void LoadMoreItems(object obj)
        {
            try
            {
                IsBusy = true;
                await Task.Delay(1000);
                this.LoadMoreMessages();
            }
            catch
            {
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Load more messages from messages list and add to chat window.
        /// </summary>
        private void LoadMoreMessages()
        {
            // Moves up to ten entries from the front of OldMessages. When none are left, it turns
            // off automatic load-more instead.
            if (this.OldMessages.Count > 0)
            {
                List<object> messagestoRemove = new List<object>();
                // The loop stops at whichever comes first, ten entries or the end of OldMessages.
                // With 4 left, i runs 1–4.
                for (int i = 1; i <= 10 && i <= this.OldMessages.Count; i++)
                {
                    var message = this.OldMessages[i - 1];
                    // Each entry goes to index 0, so the batch ends up reversed at the top.
                    // Example: OldMessages ids 11, 12, 13 produce Messages starting 13, 12, 11.
                    this.messages.Insert(0, message);
                    messagestoRemove.Add(message);
                }

                // Removal happens after the loop, so OldMessages indexes stay fixed while the loop
                // reads them.
                foreach (var message in messagestoRemove)
                {
                    this.OldMessages.Remove(message);
                }
            }
            else
            {
                this.loadMoreBehavior = LoadMoreOption.None;
            }
        }

        private void MessageDoubleTapped(object args) { }

        private void MessageLongPressed(object args) { }
        #endregion
        /// <summary>
        /// Image tapped handler to open the corresponding image source
        /// </summary>
        /// <param name="args">The argument is ImageTappedEventArgs type.</param>
        private void ImageTapped(object args)
        {
            var arg = args as ImageTappedEventArgs;
            if (arg != null)
            {
                // Reads the image source's Uri property. Only a non-null value whose text starts
                // with "http" is opened in the external launcher.
                var data = arg.Message.Source.GetValue(UriImageSource.UriProperty);
                if (data != null)
                {
                    var uri = data.ToString();
                    if (uri != null)
                    {
                        if (!uri.StartsWith("http"))
                        {
                            //not handled
                            return;
                        }
                        // Launcher.OpenAsync is not awaited, so the handler returns before the
                        // launch finishes.
                        Launcher.OpenAsync(uri);
                    }
                }
            }
        }
        /// <summary>
        /// Send photo handler to select the source.
        /// </summary>
        private async void SendPhoto()
        {
            Stream stream = null;
            if (Device.RuntimePlatform == Device.iOS)
            {
                stream = await DependencyService.Get<IPicturePicker>().GetImageStreamAsync();
            }
            else
            {
                if (!Plugin.Media.CrossMedia.Current.IsPickPhotoSupported)
                {
                    await DisplayAlertAsync("1", "Photos Not Supported");
                    return;
                }
                // The picked photo is compressed at quality 90 and medium size before the stream
                // is read.
                var file = await Plugin.Media.CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
                {
                    CompressionQuality = 90,
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Medium
                });

                if (file != null)
                {
                    stream = file.GetStream();
                }
            }
            if (stream != null)
            {

                MemoryStream ms = new MemoryStream();
                // The stream is rewound to its start so the whole photo is copied into memory.
                stream.Position = 0;
                stream.CopyTo(ms);
                if (ms != null)
                {

                    // The bytes are kept in memory, so the memory stream can be closed right away.
                    byte[] MessageImageBytes = ms.ToArray();
                    ms.Close();
                    ms.Dispose();
                    // The factory returns a new MemoryStream over the same bytes on each call, so
                    // the image can be loaded more than once.
                    ImageSource imageSource = new CustomStreamImageSource
                    {
                        Key = "MessageImage",
                        Stream = (token) => Task.FromResult((Stream)new MemoryStream(MessageImageBytes))
                    };

                    ImageMessage arg = new ImageMessage
                    {
                        Author = currentUser,
                        Text = "",
                        DateTime = DateTime.UtcNow.AddHours(8),
                        Source = imageSource
                    };
                    // The photo appears in the chat before the upload is awaited, and the call's
                    // result is not checked.
                    this.Messages.Add(arg);
                    await service.SendMessage(doc_id, doc_no,
                        string.Empty,
                        AppData.MemberName,
                       Convert.ToBase64String(MessageImageBytes));

                }
            }

        }
        /// <summary>
        /// Adds the stored answers for the tapped suggestion to Messages. Each matching Q&amp;A
        /// row, taken in a_seq order, adds a text or hyperlink message and then an image message
        /// when image_url is set.
        /// </summary>
        public async void SuggestionItemSelectedCommandExt(object args)
        {
            var arg = args as SuggestionItemSelectedEventArgs;
            // Keeps the suggestion card visible after a tap, so the same card can be used again.
            arg.HideAfterSelection = false;
            var data = arg.SelectedItem as Suggestion;
            // Rows are matched by exact question text. Several rows with the same question each
            // add their answers, ordered by a_seq.
            foreach (cust_question_and_answer c in AppData.CustQandA.Where(c => c.question == data.Text).OrderBy(c => c.a_seq).ToList())
            {
                // An answer containing a URL becomes a hyperlink message stamped three seconds
                // ahead, and any other answer becomes a text message stamped two seconds ahead.
                string url = Tool.GetUrlByString(c.answer);
                if (string.IsNullOrEmpty(url))
                {
                    TextMessage messageBase = new TextMessage
                    {
                        Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                        Text = c.answer,
                        DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(2)
                    };
                    this.Messages.Add(messageBase);
                }
                else
                {
                    HyperlinkMessage messageBase = new HyperlinkMessage
                    {
                        Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                        Text = c.answer,
                        DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(3),
                        Url = url
                    }; this.Messages.Add(messageBase);
                }
                // The image message is stamped four seconds ahead, later than the answer text
                // above it.
                if (!string.IsNullOrEmpty(c.image_url))
                {
                    ImageMessage messageBase = new ImageMessage
                    {
                        Author = new Author { Name = "Brightmoor", Avatar = "logo2.png" },
                        Text = "",
                        DateTime = DateTime.UtcNow.AddHours(8).AddSeconds(4),
                        Source = c.image_url
                    };
                    this.Messages.Add(messageBase);
                }
            }
        }

    }

}
