/*
 * Builds, in code, the cell template for the order list: a rounded card showing one order's
 * status, number and details, followed by an edit button and a row of action icons.
 * CreateOrderCell assembles the cell from small helpers: CreateRow for horizontal stacks,
 * CreateLabel for sized and optionally bold labels, CreateActionImage and CreateTap for tappable
 * icons, and GetStyle for named styles. Data bindings without a source resolve against each order
 * item the cell displays. Command bindings instead use MyListView1 as their source, so commands
 * come from the list's own binding context while parameters still come from the item.
 */
using Prism.Navigation;
using BelveVel.ViewModels;
using BelveVel.ViewModels.Philippines;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    public partial class OrderListPage : ContentPage
    {
        /// <summary>
        /// Produces a fresh cell each time it is called, with no shared views, so it can serve as a
        /// per-row factory. The cell's stacked order is card, edit row, then action row.
        /// </summary>
        private ViewCell CreateOrderCell()
        {
            // The card is laid out as a grid: two auto-height rows for the status line and the
            // order number/status, then a star row that takes the remaining height for the details
            // stack.
            var card = new CardView();
            card.SetValue(CardView.CornerRadiusProperty, 30d);
            card.SetValue(CardView.RowSpacingProperty, 2d);
            card.SetValue(CardView.ColumnSpacingProperty, 6d);
            card.SetValue(CardView.PaddingProperty, new Thickness(12));
            card.Margin = new Thickness(0);
            card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            card.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var statusImage = new Image { WidthRequest = 270 };
            statusImage.SetBinding(Image.SourceProperty, "status_line");
            var statusLineRow = CreateRow(statusImage);
            Grid.SetRow(statusLineRow, 0);
            Grid.SetColumn(statusLineRow, 0);
            Grid.SetColumnSpan(statusLineRow, 3);
            card.Children.Add(statusLineRow);

            // The order number and the status label share grid row 1; the status row uses
            // EndAndExpand so it sits toward the right edge.
            var orderNoLabel = CreateLabel(Color.Green, 19, true);
            orderNoLabel.FontAttributes = FontAttributes.Bold;
            orderNoLabel.SetBinding(Label.TextProperty, "OrderNo");
            var orderNoRow = CreateRow(orderNoLabel);
            Grid.SetRow(orderNoRow, 1);
            Grid.SetColumn(orderNoRow, 0);
            Grid.SetColumnSpan(orderNoRow, 4);
            card.Children.Add(orderNoRow);

            var statusLabel = CreateLabel(Color.Default, 18, false);
            // Text colour comes from the item's StatusColor, so the Color.Default passed to
            // CreateLabel only shows if that binding yields nothing.
            statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
            statusLabel.SetBinding(Label.TextProperty, "Status");
            var statusRow = CreateRow(statusLabel);
            statusRow.HorizontalOptions = LayoutOptions.EndAndExpand;
            Grid.SetRow(statusRow, 1);
            Grid.SetColumn(statusRow, 2);
            Grid.SetColumnSpan(statusRow, 2);
            card.Children.Add(statusRow);

            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(details, 2);
            Grid.SetColumn(details, 0);
            Grid.SetColumnSpan(details, 4);

            // Caption texts such as Text90 are bound from the item rather than fixed, while some
            // captions below are literal strings.
            var transferTimeCaption = CreateLabel(Color.Black, 18, true);
            transferTimeCaption.SetBinding(Label.TextProperty, "Text90");
            var transferTimeLabel = CreateLabel(Color.Black, 18, false);
            transferTimeLabel.SetBinding(Label.TextProperty, "TransferTime");
            details.Children.Add(CreateRow(transferTimeCaption, transferTimeLabel));

            var pinCodeCaption = CreateLabel(Color.Black, 18, true);
            pinCodeCaption.Text = "Mini-mart pin code";
            var pinCodeLabel = CreateLabel(Color.Black, 18, false);
            pinCodeLabel.SetBinding(Label.TextProperty, "PinCode");
            details.Children.Add(CreateRow(pinCodeCaption, pinCodeLabel));

            var referenceCaption = CreateLabel(Color.Red, 18, true);
            referenceCaption.Text = "Reference number";
            var referenceLabel = CreateLabel(Color.Red, 18, false);
            referenceLabel.SetBinding(Label.TextProperty, "Password");
            var referenceRow = CreateRow(referenceCaption, referenceLabel);
            // The reference row and the withdrawal row both bind visibility to ShowPassword, so
            // they appear and disappear together.
            referenceRow.SetBinding(VisualElement.IsVisibleProperty, "ShowPassword");
            details.Children.Add(referenceRow);

            var withdrawalCaption = CreateLabel(Color.Red, 18, true);
            withdrawalCaption.Text = "Withdrawal";
            var withdrawalLabel = CreateLabel(Color.Red, 18, false);
            withdrawalLabel.SetBinding(Label.TextProperty, "PaymentModeString");
            var withdrawalRow = CreateRow(withdrawalCaption, withdrawalLabel);
            withdrawalRow.SetBinding(VisualElement.IsVisibleProperty, "ShowPassword");
            details.Children.Add(withdrawalRow);

            var recipientCaption = CreateLabel(Color.Black, 16, true);
            recipientCaption.SetBinding(Label.TextProperty, "Text93");
            var recipientLabel = CreateLabel(Color.Black, 16, false);
            recipientLabel.SetBinding(Label.TextProperty, "RecipientName");
            details.Children.Add(CreateRow(recipientCaption, recipientLabel));

            var transferAmountCaption = CreateLabel(Color.Black, 18, true);
            transferAmountCaption.SetBinding(Label.TextProperty, "Text94");
            var transferAmountLabel = CreateLabel(Color.Black, 18, false);
            transferAmountLabel.SetBinding(Label.TextProperty, "TransferAmount");
            details.Children.Add(CreateRow(transferAmountCaption, transferAmountLabel));

            var totalAmountCaption = CreateLabel(Color.Black, 18, true);
            totalAmountCaption.SetBinding(Label.TextProperty, "Text95");
            var totalAmountLabel = CreateLabel(Color.Black, 18, false);
            totalAmountLabel.SetBinding(Label.TextProperty, "TotalAmount");
            details.Children.Add(CreateRow(totalAmountCaption, totalAmountLabel));

            var rateCaption = CreateLabel(Color.Black, 18, true);
            rateCaption.SetBinding(Label.TextProperty, "Text92");
            var rateLabel = CreateLabel(Color.Black, 18, false);
            rateLabel.SetBinding(Label.TextProperty, "Rate");
            // The negative top margin of -35 pulls the bank icon upward so it overlaps the space
            // above its row instead of extending the line's height.
            var bankIcon = new Image
            {
                HeightRequest = 20,
                WidthRequest = 70,
                Margin = new Thickness(0, -35, 0, 0)
            };
            bankIcon.SetBinding(Image.SourceProperty, "BankIcon");

            var chatImage = new Image
            {
                Source = "chat_order_ph",
                WidthRequest = 70,
                BackgroundColor = Color.FromRgb(251, 238, 222)
            };
            // The chat icon's visibility follows isShowCustomer, and tapping it sends the item's
            // OrderNo to ConnectCustomerCommand on the list's context.
            chatImage.SetBinding(VisualElement.IsVisibleProperty, "isShowCustomer");
            chatImage.GestureRecognizers.Add(CreateTap("BindingContext.ConnectCustomerCommand", "OrderNo"));
            // The 70-unit left padding pushes the chat image away from the bank icon within the
            // same horizontal row.
            var chatFrame = new Frame
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                CornerRadius = 6,
                BorderColor = Color.Transparent,
                Padding = new Thickness(70, 0, 0, 0),
                HasShadow = false,
                Content = chatImage
            };
            details.Children.Add(CreateRow(rateCaption, rateLabel, bankIcon, chatFrame));

            card.Children.Add(details);

            var editButton = new Button
            {
                Style = GetStyle("PrimaryActionButtonStyle"),
                Text = "Edit"
            };
            // The edit command receives the item's id, while the shared button below receives the
            // whole item through the "." path.
            editButton.SetBinding(Button.CommandParameterProperty, "id");
            editButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.EditCommand", source: MyListView1));
            var editRow = CreateRow(editButton);
            editRow.SetBinding(VisualElement.IsVisibleProperty, "is_can_edit");

            var sharedButton = new Button
            {
                HeightRequest = 40,
                Style = GetStyle("PrimaryActionButtonStyle"),
                Text = "Shared"
            };
            sharedButton.SetBinding(VisualElement.IsVisibleProperty, "IsShowShared");
            sharedButton.SetBinding(Button.CommandParameterProperty, ".");
            sharedButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.SharedOrderCommand", source: MyListView1));

            // Each icon is independently shown by its own flag, so any subset may be visible. The
            // FB and barcode icons pass OrderNo; the ATM and fix-name icons pass the whole item.
            var actionRow = CreateRow(
                CreateActionImage("fb_button3.png", "IsShowFB", "BindingContext.ShareFBCommand", "OrderNo"),
                CreateActionImage("atm_button3", "IsShowATM", "BindingContext.BankAccountCommand", "."),
                CreateActionImage("barcode_button3", "IsShowBarcode", "BindingContext.BarcodeCommand", "OrderNo"),
                CreateActionImage("fixuser3", "IsShowFixNameButton", "BindingContext.FixNameCommand", "."),
                sharedButton);

            var root = new StackLayout
            {
                Padding = new Thickness(5, 5, 0, 5),
                Spacing = 10
            };
            root.Children.Add(card);
            root.Children.Add(editRow);
            root.Children.Add(actionRow);

            return new ViewCell { View = root };
        }

        /// <summary>
        /// Wraps the given views in a horizontal, start-aligned stack in argument order; with no
        /// arguments it returns an empty row.
        /// </summary>
        private StackLayout CreateRow(params View[] children)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            foreach (var child in children)
                row.Children.Add(child);
            return row;
        }

        /// <summary>
        /// Colour and size are set directly on the label before the bold style is applied. In
        /// Xamarin.Forms, values set directly on a view take precedence over style setters, so a
        /// bold style cannot override the colour or size passed here.
        /// </summary>
        private Label CreateLabel(Color textColor, double fontSize, bool boldStyle)
        {
            var label = new Label { TextColor = textColor, FontSize = fontSize };
            if (boldStyle)
                label.Style = GetStyle("LabelBoldStyle");
            return label;
        }

        /// <summary>
        /// Creates an icon 40 units high, aligned toward the row's end, whose visibility follows
        /// visiblePath on the item and whose tap runs the command found at commandPath.
        /// </summary>
        private Image CreateActionImage(string source, string visiblePath, string commandPath, string parameterPath)
        {
            var image = new Image
            {
                Source = source,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 40
            };
            image.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
            image.GestureRecognizers.Add(CreateTap(commandPath, parameterPath));
            return image;
        }

        /// <summary>
        /// The command is bound through MyListView1 because a path like
        /// BindingContext.FixNameCommand must be resolved against the list, not the order item. The
        /// parameter binding has no source, so it reads parameterPath from the cell's item.
        /// </summary>
        private TapGestureRecognizer CreateTap(string commandPath, string parameterPath)
        {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: MyListView1));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, parameterPath);
            return tap;
        }

        /// <summary>
        /// Looks up the style in the page's resources first and falls back to the application's
        /// resources. The application lookup uses the indexer, which throws if the key is absent.
        /// The cast fails if the resource found under the key is not a Style.
        /// </summary>
        private Style GetStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
