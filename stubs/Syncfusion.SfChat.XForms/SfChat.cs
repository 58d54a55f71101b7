// Stand-in for Syncfusion.XForms.Chat: SfChat as a Forms view listing the messages over an entry and send button.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.XForms.Chat
{
    public enum LoadMoreOption { None, Auto, Manual }

    public enum MessageShape { RoundedRectangle, Rectangle }

    public enum SuggestionsOrientation { Horizontal, Vertical }

    public class Author
    {
        public string Name { get; set; }
        public string Avatar { get; set; }
    }

    public interface ISuggestion
    {
        string Text { get; set; }
        ImageSource Image { get; set; }
    }

    public class Suggestion : ISuggestion
    {
        public Suggestion() { }
        public Suggestion(string text, string image) { Text = text; Image = image; }
        public string Text { get; set; }
        public ImageSource Image { get; set; }
    }

    public class ChatSuggestions
    {
        public SuggestionsOrientation Orientation { get; set; }
        public IEnumerable<ISuggestion> Items { get; set; }
    }

    public class TextMessage
    {
        public Author Author { get; set; }
        public DateTime DateTime { get; set; }
        public string Text { get; set; }
        public ChatSuggestions Suggestions { get; set; }
    }

    public class ImageMessage : TextMessage
    {
        public ImageSource Source { get; set; }
    }

    public class HyperlinkMessage : TextMessage
    {
        public string Url { get; set; }
    }

    public class SendMessageEventArgs : EventArgs
    {
        public TextMessage Message { get; set; }
        public bool Handled { get; set; }
    }

    public class ImageTappedEventArgs : EventArgs
    {
        public ImageMessage Message { get; set; }
    }

    public class SuggestionItemSelectedEventArgs : EventArgs
    {
        public object SelectedItem { get; set; }
        public bool HideAfterSelection { get; set; } = true;
    }

    public class SfChat : Grid
    {
        static BindableProperty P<T>(string name, BindableProperty.BindingPropertyChangedDelegate changed = null) => BindableProperty.Create(name, typeof(T), typeof(SfChat), default(T), propertyChanged: changed);
        public static readonly BindableProperty MessagesProperty = P<IList<object>>(nameof(Messages), (b, o, n) =>
        {
            var chat = (SfChat)b;
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= chat.Changed;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += chat.Changed;
            chat.Build();
        });
        public static readonly BindableProperty CurrentUserProperty = P<Author>(nameof(CurrentUser), (b, o, n) => ((SfChat)b).Build());
        public static readonly BindableProperty IsBusyProperty = P<bool>(nameof(IsBusy));
        public static readonly BindableProperty SendMessageCommandProperty = P<ICommand>(nameof(SendMessageCommand));
        public static readonly BindableProperty LoadMoreCommandProperty = P<ICommand>(nameof(LoadMoreCommand));
        public static readonly BindableProperty ImageTappedCommandProperty = P<ICommand>(nameof(ImageTappedCommand));
        public static readonly BindableProperty AttachmentButtonCommandProperty = P<ICommand>(nameof(AttachmentButtonCommand));
        public static readonly BindableProperty MessageDoubleTappedCommandProperty = P<ICommand>(nameof(MessageDoubleTappedCommand));
        public static readonly BindableProperty MessageLongPressedCommandProperty = P<ICommand>(nameof(MessageLongPressedCommand));
        public static readonly BindableProperty SuggestionItemSelectedCommandProperty = P<ICommand>(nameof(SuggestionItemSelectedCommand));

        readonly StackLayout list = new StackLayout { Padding = 8 };
        readonly ScrollView scroll;
        readonly StackLayout input;
        readonly Entry entry = new Entry { Placeholder = "Type a message", HorizontalOptions = LayoutOptions.FillAndExpand };
        readonly Button attach = new Button { Text = "+" };

        public SfChat()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            var busy = new ActivityIndicator();
            busy.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsBusy), source: this));
            busy.SetBinding(IsVisibleProperty, new Binding(nameof(IsBusy), source: this));
            scroll = new ScrollView { Content = list };
            // Only LoadMoreOption.Auto runs LoadMoreCommand, when the list is scrolled to the top;
            // Manual does nothing here, whereas the library shows a load-more button for it.
            scroll.Scrolled += (s, e) => { if (e.ScrollY <= 0 && LoadMoreBehavior == LoadMoreOption.Auto) Run(LoadMoreCommand, null); };
            var send = new Button { Text = "Send" };
            send.Clicked += (s, e) => Send();
            entry.Completed += (s, e) => Send();
            attach.Clicked += (s, e) => Run(AttachmentButtonCommand, null);
            input = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { attach, entry, send } };
            Children.Add(busy, 0, 0);
            Children.Add(scroll, 0, 1);
            Children.Add(input, 0, 2);
        }

        public IList<object> Messages { get => (IList<object>)GetValue(MessagesProperty); set => SetValue(MessagesProperty, value); }
        public Author CurrentUser { get => (Author)GetValue(CurrentUserProperty); set => SetValue(CurrentUserProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }
        public ICommand SendMessageCommand { get => (ICommand)GetValue(SendMessageCommandProperty); set => SetValue(SendMessageCommandProperty, value); }
        public ICommand LoadMoreCommand { get => (ICommand)GetValue(LoadMoreCommandProperty); set => SetValue(LoadMoreCommandProperty, value); }
        public ICommand ImageTappedCommand { get => (ICommand)GetValue(ImageTappedCommandProperty); set => SetValue(ImageTappedCommandProperty, value); }
        public ICommand AttachmentButtonCommand { get => (ICommand)GetValue(AttachmentButtonCommandProperty); set => SetValue(AttachmentButtonCommandProperty, value); }
        /// <summary>
        /// This and MessageLongPressedCommand are stored but never executed here; the library runs
        /// them when a message is double-tapped or long-pressed.
        /// </summary>
        public ICommand MessageDoubleTappedCommand { get => (ICommand)GetValue(MessageDoubleTappedCommandProperty); set => SetValue(MessageDoubleTappedCommandProperty, value); }
        public ICommand MessageLongPressedCommand { get => (ICommand)GetValue(MessageLongPressedCommandProperty); set => SetValue(MessageLongPressedCommandProperty, value); }
        public ICommand SuggestionItemSelectedCommand { get => (ICommand)GetValue(SuggestionItemSelectedCommandProperty); set => SetValue(SuggestionItemSelectedCommandProperty, value); }
        public bool ShowAttachmentButton { get => attach.IsVisible; set => attach.IsVisible = value; }
        public bool ShowMessageInputView { get => input.IsVisible; set => input.IsVisible = value; }
        /// <summary>
        /// Kept but not read here, so no time breaks are drawn, unlike the library, which separates
        /// messages under date headers when this is true.
        /// </summary>
        public bool ShowTimeBreak { get; set; }
        public bool ShowIncomingMessageTimestamp { get; set; }
        public bool ShowOutgoingMessageTimestamp { get; set; }
        public string IncomingMessageTimestampFormat { get; set; } = "hh:mm tt";
        public string OutgoingMessageTimestampFormat { get; set; } = "hh:mm tt";
        /// <summary>
        /// This and MessageShape are stored without effect, and ViewOf shows no Author.Avatar for
        /// any message; the library draws avatars and shapes the message bubbles.
        /// </summary>
        public bool ShowOutgoingMessageAvatar { get; set; }
        public MessageShape MessageShape { get; set; }
        public LoadMoreOption LoadMoreBehavior { get; set; }
        public bool CanAutoScrollToBottom { get; set; }

        public void ScrollToMessage(object message)
        {
            int i = Messages?.IndexOf(message) ?? -1;
            if (i >= 0 && i < list.Children.Count) scroll.ScrollToAsync(list.Children[i], ScrollToPosition.Start, false);
        }

        static void Run(ICommand command, object arg)
        {
            if (command != null && command.CanExecute(arg)) command.Execute(arg);
        }

        // The typed text goes out as a TextMessage from CurrentUser and is added unless the command marks it handled.
        void Send()
        {
            if (string.IsNullOrWhiteSpace(entry.Text)) return;
            var args = new SendMessageEventArgs { Message = new TextMessage { Author = CurrentUser, Text = entry.Text, DateTime = DateTime.Now } };
            entry.Text = "";
            Run(SendMessageCommand, args);
            if (!args.Handled) Messages?.Add(args.Message);
        }

        void Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add || e.NewStartingIndex < 0 || e.NewStartingIndex > list.Children.Count) { Build(); return; }
            for (int k = 0; k < e.NewItems.Count; k++) list.Children.Insert(e.NewStartingIndex + k, ViewOf(e.NewItems[k]));
            if (CanAutoScrollToBottom && e.NewStartingIndex + e.NewItems.Count == list.Children.Count) scroll.ScrollToAsync(list, ScrollToPosition.End, false);
        }

        void Build()
        {
            list.Children.Clear();
            if (Messages != null) foreach (var m in Messages) list.Children.Add(ViewOf(m));
        }

        View ViewOf(object item)
        {
            if (!(item is TextMessage m)) return new Label { Text = item?.ToString() };
            bool outgoing = m.Author != null && m.Author == CurrentUser;
            var view = new StackLayout { Spacing = 2, HorizontalOptions = outgoing ? LayoutOptions.End : LayoutOptions.Start };
            var stamp = (outgoing ? ShowOutgoingMessageTimestamp : ShowIncomingMessageTimestamp) ? " " + m.DateTime.ToString(outgoing ? OutgoingMessageTimestampFormat : IncomingMessageTimestampFormat) : "";
            view.Children.Add(new Label { Text = m.Author?.Name + stamp, FontSize = 11 });
            if (!string.IsNullOrEmpty(m.Text)) view.Children.Add(new Label { Text = m.Text });
            if (m is ImageMessage im)
            {
                var image = new Image { Source = im.Source, HeightRequest = 150 };
                image.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Run(ImageTappedCommand, new ImageTappedEventArgs { Message = im })) });
                view.Children.Add(image);
            }
            if (m is HyperlinkMessage hm && !string.IsNullOrEmpty(hm.Url))
            {
                var link = new Label { Text = hm.Url, TextDecorations = TextDecorations.Underline };
                link.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Device.OpenUri(new Uri(hm.Url))) });
                view.Children.Add(link);
            }
            if (m.Suggestions?.Items != null)
            {
                var row = new StackLayout { Orientation = m.Suggestions.Orientation == SuggestionsOrientation.Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical };
                foreach (var s in m.Suggestions.Items)
                {
                    var button = new Button { Text = s.Text };
                    button.Clicked += (o, e) =>
                    {
                        var args = new SuggestionItemSelectedEventArgs { SelectedItem = s };
                        Run(SuggestionItemSelectedCommand, args);
                        if (args.HideAfterSelection) row.IsVisible = false;
                    };
                    row.Children.Add(button);
                }
                view.Children.Add(row.Orientation == StackOrientation.Horizontal ? new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = row } : (View)row);
            }
            return view;
        }
    }
}
