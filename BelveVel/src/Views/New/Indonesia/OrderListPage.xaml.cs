/*
 * Builds, in code, the visual template for one order entry in a list: a rounded card with a status
 * image, the order number and a colored status, a stack of caption and value detail rows, and chat
 * and share tap targets below the card. Every label and image binds to a property of the order
 * item that is the cell's binding context. The two tap commands are instead looked up on the
 * binding context of MyListView1, and each receives the item's OrderNo. Label styles are fetched
 * by key, first from page resources and then from application resources.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderListPage : ContentPage
    {
        /// <summary>
        /// Key looked up by GetResourceStyle for the order-number label and every detail caption;
        /// when neither resource dictionary holds it, those labels get a null style.
        /// </summary>
        private const string LabelBoldStyleKey = "LabelBoldStyle";

        /// <summary>
        /// InitializeComponent loads the compiled XAML and creates named elements such as
        /// MyListView1, which CreateOrderItemCell uses as a binding source.
        /// </summary>
        public OrderListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each call returns a fresh ViewCell whose displayed values are not set here; they all
        /// come from bindings, so the cell shows nothing until it has an item as its binding
        /// context.
        /// </summary>
        private ViewCell CreateOrderItemCell()
        {
            var container = new StackLayout
            {
                Padding = new Thickness(5, 5, 0, 5),
                Spacing = 10
            };

            var card = new CardView();
            card.SetValue(CardView.CornerRadiusProperty, 30d);
            card.SetValue(CardView.RowSpacingProperty, 5d);
            card.SetValue(CardView.ColumnSpacingProperty, 6d);
            card.SetValue(CardView.PaddingProperty, new Thickness(12));
            card.Margin = new Thickness(0, 0, 0, 0);
            // The two Auto rows size to the status image and the order-number line, and the Star
            // row gives the detail stack the remaining height.
            card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            card.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var statusLineLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(statusLineLayout, 0);
            Grid.SetColumn(statusLineLayout, 0);
            Grid.SetColumnSpan(statusLineLayout, 3);
            var statusLineImage = new Image { WidthRequest = 270 };
            // The image source is read from the item's status_line property, and the image is
            // fixed at 270 units wide.
            statusLineImage.SetBinding(Image.SourceProperty, "status_line");
            statusLineLayout.Children.Add(statusLineImage);
            card.Children.Add(statusLineLayout);

            var orderNoLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(orderNoLayout, 1);
            Grid.SetColumn(orderNoLayout, 0);
            Grid.SetColumnSpan(orderNoLayout, 4);
            // Style is assigned in the same initializer as the explicit values, and in
            // Xamarin.Forms locally set values win over style setters, so green, bold and size 20
            // hold even if the style sets those properties.
            var orderNoLabel = new Label
            {
                TextColor = Color.Green,
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                Style = GetResourceStyle(LabelBoldStyleKey)
            };
            orderNoLabel.SetBinding(Label.TextProperty, "OrderNo");
            orderNoLayout.Children.Add(orderNoLabel);
            card.Children.Add(orderNoLayout);

            var statusLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(statusLayout, 1);
            Grid.SetColumn(statusLayout, 2);
            Grid.SetColumnSpan(statusLayout, 2);
            var statusLabel = new Label { FontSize = 18 };
            // Both the text and its color come from the item, so StatusColor must supply a Color
            // value for the status to be tinted.
            statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
            statusLabel.SetBinding(Label.TextProperty, "Status");
            statusLayout.Children.Add(statusLabel);
            card.Children.Add(statusLayout);

            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(detailsLayout, 2);
            Grid.SetColumn(detailsLayout, 0);
            Grid.SetColumnSpan(detailsLayout, 4);
            // The caption of each row is also a binding path on the item (Text90 and so on), so
            // caption wording comes from the data, not from this code; these six rows appear in
            // this order, and the rate row is appended after them.
            detailsLayout.Children.Add(CreateDetailRow("Text90", "TransferTime"));
            detailsLayout.Children.Add(CreateDetailRow("Text91", "PinCode"));
            detailsLayout.Children.Add(CreateDetailRow("Text247", "BankAccount"));
            detailsLayout.Children.Add(CreateDetailRow("Text93", "RecipientName"));
            detailsLayout.Children.Add(CreateDetailRow("Text94", "TransferAmount"));
            detailsLayout.Children.Add(CreateDetailRow("Text95", "TotalAmount"));

            // The rate row gets two extra children after its caption and value, the bank icon and
            // the chat frame, making four items laid out horizontally.
            var rateLayout = CreateDetailRow("Text92", "Rate");
            var bankIcon = new Image
            {
                HeightRequest = 20,
                WidthRequest = 70,
                Margin = new Thickness(0, -45, 0, 0)
            };
            bankIcon.SetBinding(Image.SourceProperty, "BankIcon");
            rateLayout.Children.Add(bankIcon);

            var chatFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                CornerRadius = 6f,
                BorderColor = Color.Transparent,
                Padding = new Thickness(0, 0, 0, 0),
                HasShadow = false
            };
            var chatImage = new Image
            {
                Source = "chat1",
                WidthRequest = 70,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(85, 0, 0, 0)
            };
            // The chat icon is visible only while the item's isShowCustomer is true.
            chatImage.SetBinding(VisualElement.IsVisibleProperty, "isShowCustomer");
            var chatTap = new TapGestureRecognizer();
            // The command is taken from MyListView1's binding context, because the cell's own
            // binding context is the order item, while the parameter is bound to that item's
            // OrderNo.
            chatTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ConnectCustomerCommand", source: MyListView1));
            chatTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "OrderNo");
            chatImage.GestureRecognizers.Add(chatTap);
            chatFrame.Content = chatImage;
            rateLayout.Children.Add(chatFrame);

            detailsLayout.Children.Add(rateLayout);
            card.Children.Add(detailsLayout);
            container.Children.Add(card);

            var shareLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            var shareImage = new Image
            {
                Source = "fb_button1.png",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 40
            };
            var shareTap = new TapGestureRecognizer();
            // Same pattern as the chat tap: the list view's context supplies ShareFBCommand, and
            // the tapped order's OrderNo is passed as its parameter.
            shareTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ShareFBCommand", source: MyListView1));
            shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "OrderNo");
            shareImage.GestureRecognizers.Add(shareTap);
            shareLayout.Children.Add(shareImage);
            container.Children.Add(shareLayout);

            return new ViewCell { View = container };
        }

        /// <summary>
        /// Builds one horizontal caption and value pair; both labels are black at size 18, and only
        /// the caption uses the bold style resource.
        /// </summary>
        private StackLayout CreateDetailRow(string captionPath, string valuePath)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            var caption = new Label
            {
                TextColor = Color.Black,
                FontSize = 18,
                Style = GetResourceStyle(LabelBoldStyleKey)
            };
            caption.SetBinding(Label.TextProperty, captionPath);
            row.Children.Add(caption);

            var value = new Label
            {
                TextColor = Color.Black,
                FontSize = 18
            };
            value.SetBinding(Label.TextProperty, valuePath);
            row.Children.Add(value);

            return row;
        }

        /// <summary>
        /// Page resources are searched before application resources, and null is returned when the
        /// key is in neither. If the page holds the key but its value is not a Style, the as cast
        /// gives null and the application dictionary is not consulted.
        /// </summary>
        private Style GetResourceStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as Style;
            }

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }

            return null;
        }
    }
}
