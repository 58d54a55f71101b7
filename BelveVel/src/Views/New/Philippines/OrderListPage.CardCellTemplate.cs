/*
 * Builds the visual tree for one order entry in a list: each call to LoadDataTemplate returns a
 * fresh ViewCell holding a rounded CardView grid followed by a share-image row. Every label and
 * image binds to a property of the cell's own item, so the same tree shows any order once its
 * BindingContext is set. The two tap gestures instead take their commands from the BindingContext
 * of the element named MyListView1, passing the item's OrderNo as parameter. FindStyle and
 * FindReference both walk parentValues in order, with FindStyle falling back to the
 * application-wide resources when no element holds the key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Runtime.CompilerServices;

namespace BelveVel.Views.New.Philippines {
    public partial class OrderListPage : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class cj {
            /// <summary>
            /// Builds and returns a new ViewCell, typed as object, each time it is called. No
            /// control is reused between calls, so each cell's bindings and gesture recognizers
            /// belong to that cell alone.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                // Gives the cell its own name scope, so names registered for controls inside one
                // cell stay apart from the page's scope and from other cells.
                NameScope.SetNameScope(cell, new NameScope());

                // Outer vertical stack: the card goes in first and the share row second, so the
                // share button always sits below the card.
                var cellLayout = new StackLayout
                {
                    Padding = new Thickness(5, 5, 0, 5),
                    Spacing = 10
                };

                var card = new global::UXDivers.Grial.CardView();
                // Card properties are set via their bindable properties with double values (30d,
                // 2d, 6d), matching the numeric type those properties take.
                card.SetValue(global::UXDivers.Grial.CardView.CornerRadiusProperty, 30d);
                card.SetValue(global::UXDivers.Grial.CardView.RowSpacingProperty, 2d);
                card.SetValue(global::UXDivers.Grial.CardView.ColumnSpacingProperty, 6d);
                card.SetValue(global::UXDivers.Grial.CardView.PaddingProperty, new Thickness(12));
                card.Margin = new Thickness(0, 0, 0, 0);
                // Three rows: the first two size to their content and the third takes the
                // remaining height, which is where the details stack is placed.
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                card.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Status line
                var statusLineLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // Row 0 holds only the status-line image, so it sits above the order number and
                // status.
                Grid.SetRow(statusLineLayout, 0);
                Grid.SetColumn(statusLineLayout, 0);
                Grid.SetColumnSpan(statusLineLayout, 3);
                // The image requests a width of 270, and its source comes from the item's
                // status_line property.
                var statusLineImage = new Image { WidthRequest = 270 };
                statusLineImage.SetBinding(Image.SourceProperty, new Binding("status_line"));
                statusLineLayout.Children.Add(statusLineImage);
                card.Children.Add(statusLineLayout);

                // Order number
                var orderNoLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // The order number and the status both go into row 1. The order number is aligned
                // StartAndExpand and the status EndAndExpand, so they appear at opposite ends of
                // the same row.
                Grid.SetRow(orderNoLayout, 1);
                Grid.SetColumn(orderNoLayout, 0);
                Grid.SetColumnSpan(orderNoLayout, 4);
                var orderNoLabel = new Label
                {
                    TextColor = Color.Green,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    Style = FindStyle("LabelBoldStyle")
                };
                orderNoLabel.SetBinding(Label.TextProperty, new Binding("OrderNo"));
                orderNoLayout.Children.Add(orderNoLabel);
                card.Children.Add(orderNoLayout);

                // Status
                var statusLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetRow(statusLayout, 1);
                Grid.SetColumn(statusLayout, 2);
                Grid.SetColumnSpan(statusLayout, 2);
                var statusLabel = new Label();
                // Both the text and its colour come from the item, so StatusColor and Status
                // should be kept consistent by whatever fills the item.
                statusLabel.SetBinding(Label.TextColorProperty, new Binding("StatusColor"));
                statusLabel.FontSize = 18;
                statusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
                statusLayout.Children.Add(statusLabel);
                card.Children.Add(statusLayout);

                // Details
                var detailsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // Row 2 is the star-sized row, so the details stack gets whatever height remains
                // after the first two rows.
                Grid.SetRow(detailsLayout, 2);
                Grid.SetColumn(detailsLayout, 0);
                Grid.SetColumnSpan(detailsLayout, 4);

                // Each detail line is a horizontal caption-plus-value pair made by CreateRow. Most
                // captions bind to item properties such as Text90, while the pin code, reference
                // and withdrawal captions are fixed English strings.
                var timeLayout = CreateRow();
                var timeCaption = new Label { TextColor = Color.Black, FontSize = 18, Style = FindStyle("LabelBoldStyle") };
                timeCaption.SetBinding(Label.TextProperty, new Binding("Text90"));
                timeLayout.Children.Add(timeCaption);
                var timeValue = new Label { TextColor = Color.Black, FontSize = 18 };
                timeValue.SetBinding(Label.TextProperty, new Binding("TransferTime"));
                timeLayout.Children.Add(timeValue);
                detailsLayout.Children.Add(timeLayout);

                var pinCodeLayout = CreateRow();
                var pinCodeCaption = new Label { TextColor = Color.Black, FontSize = 18, Style = FindStyle("LabelBoldStyle"), Text = "Mini-mart pin code" };
                pinCodeLayout.Children.Add(pinCodeCaption);
                var pinCodeValue = new Label { TextColor = Color.Black, FontSize = 18 };
                pinCodeValue.SetBinding(Label.TextProperty, new Binding("PinCode"));
                pinCodeLayout.Children.Add(pinCodeValue);
                detailsLayout.Children.Add(pinCodeLayout);

                var referenceLayout = CreateRow();
                // The reference row and the withdrawal row both bind IsVisible to the same
                // ShowPassword property, so they are shown or hidden together, taking their
                // caption and value labels with them.
                referenceLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPassword"));
                var referenceCaption = new Label { TextColor = Color.Red, FontSize = 18, Style = FindStyle("LabelBoldStyle"), Text = "Reference number" };
                referenceLayout.Children.Add(referenceCaption);
                var referenceValue = new Label { TextColor = Color.Red, FontSize = 18 };
                referenceValue.SetBinding(Label.TextProperty, new Binding("Password"));
                referenceLayout.Children.Add(referenceValue);
                detailsLayout.Children.Add(referenceLayout);

                var withdrawalLayout = CreateRow();
                withdrawalLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPassword"));
                var withdrawalCaption = new Label { TextColor = Color.Red, FontSize = 18, Style = FindStyle("LabelBoldStyle"), Text = "Withdrawal" };
                withdrawalLayout.Children.Add(withdrawalCaption);
                var withdrawalValue = new Label { TextColor = Color.Red, FontSize = 18 };
                withdrawalValue.SetBinding(Label.TextProperty, new Binding("PaymentModeString"));
                withdrawalLayout.Children.Add(withdrawalValue);
                detailsLayout.Children.Add(withdrawalLayout);

                var recipientLayout = CreateRow();
                // The recipient row uses font size 16, while the other detail rows use 18.
                var recipientCaption = new Label { TextColor = Color.Black, FontSize = 16, Style = FindStyle("LabelBoldStyle") };
                recipientCaption.SetBinding(Label.TextProperty, new Binding("Text93"));
                recipientLayout.Children.Add(recipientCaption);
                var recipientValue = new Label { TextColor = Color.Black, FontSize = 16 };
                recipientValue.SetBinding(Label.TextProperty, new Binding("RecipientName"));
                recipientLayout.Children.Add(recipientValue);
                detailsLayout.Children.Add(recipientLayout);

                var transferAmountLayout = CreateRow();
                var transferAmountCaption = new Label { TextColor = Color.Black, FontSize = 18, Style = FindStyle("LabelBoldStyle") };
                transferAmountCaption.SetBinding(Label.TextProperty, new Binding("Text94"));
                transferAmountLayout.Children.Add(transferAmountCaption);
                var transferAmountValue = new Label { TextColor = Color.Black, FontSize = 18 };
                transferAmountValue.SetBinding(Label.TextProperty, new Binding("TransferAmount"));
                transferAmountLayout.Children.Add(transferAmountValue);
                detailsLayout.Children.Add(transferAmountLayout);

                var totalAmountLayout = CreateRow();
                var totalAmountCaption = new Label { TextColor = Color.Black, FontSize = 18, Style = FindStyle("LabelBoldStyle") };
                totalAmountCaption.SetBinding(Label.TextProperty, new Binding("Text95"));
                totalAmountLayout.Children.Add(totalAmountCaption);
                var totalAmountValue = new Label { TextColor = Color.Black, FontSize = 18 };
                totalAmountValue.SetBinding(Label.TextProperty, new Binding("TotalAmount"));
                totalAmountLayout.Children.Add(totalAmountValue);
                detailsLayout.Children.Add(totalAmountLayout);

                var rateLayout = CreateRow();
                var rateCaption = new Label { TextColor = Color.Black, FontSize = 18, Style = FindStyle("LabelBoldStyle") };
                rateCaption.SetBinding(Label.TextProperty, new Binding("Text92"));
                rateLayout.Children.Add(rateCaption);
                var rateValue = new Label { TextColor = Color.Black, FontSize = 18 };
                rateValue.SetBinding(Label.TextProperty, new Binding("Rate"));
                rateLayout.Children.Add(rateValue);
                // The bank icon shares the rate row. Its top margin of -35 lifts it 35 units above
                // the row's normal position, so it overlaps the content above it.
                var bankIcon = new Image();
                bankIcon.SetBinding(Image.SourceProperty, new Binding("BankIcon"));
                bankIcon.HeightRequest = 20;
                bankIcon.WidthRequest = 70;
                bankIcon.Margin = new Thickness(0, -35, 0, 0);
                rateLayout.Children.Add(bankIcon);

                // The frame is pushed to the row's end by EndAndExpand, and its 70-unit left
                // padding adds space before the chat image.
                var customerFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    CornerRadius = 6f,
                    BorderColor = Color.Transparent,
                    Padding = new Thickness(70, 0, 0, 0),
                    HasShadow = false
                };
                var customerImage = new Image
                {
                    Source = ImageSource.FromFile("chat_order_ph"),
                    WidthRequest = 70,
                    BackgroundColor = Color.FromRgb(251, 238, 222)
                };
                // Visibility is bound on the image itself, not the frame, so when isShowCustomer
                // is false the frame and its padding stay in the row. The tap recognizer is
                // attached only to the image.
                customerImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("isShowCustomer"));
                var customerTap = new TapGestureRecognizer();
                // The command path starts at BindingContext of the element found under the name
                // MyListView1, so the command comes from that element's context rather than from
                // the item. The item's OrderNo is what is passed to it as the parameter.
                customerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ConnectCustomerCommand", source: FindReference("MyListView1")));
                customerTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("OrderNo"));
                customerImage.GestureRecognizers.Add(customerTap);
                customerFrame.Content = customerImage;
                rateLayout.Children.Add(customerFrame);
                detailsLayout.Children.Add(rateLayout);

                card.Children.Add(detailsLayout);
                cellLayout.Children.Add(card);

                // Share button
                var shareLayout = CreateRow();
                var shareImage = new Image
                {
                    Source = ImageSource.FromFile("fb_button3.png"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 40
                };
                var shareTap = new TapGestureRecognizer();
                // Same pattern as the customer tap: ShareFBCommand is read from MyListView1's
                // BindingContext and receives the item's OrderNo.
                shareTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ShareFBCommand", source: FindReference("MyListView1")));
                shareTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("OrderNo"));
                shareImage.GestureRecognizers.Add(shareTap);
                shareLayout.Children.Add(shareImage);
                cellLayout.Children.Add(shareLayout);

                // The cell gets its view only after the whole tree is assembled, and the cell is
                // then returned.
                cell.View = cellLayout;
                return cell;
            }

            /// <summary>
            /// Shared factory for each horizontal, start-aligned row; every call returns a new
            /// StackLayout, so rows never share a parent.
            /// </summary>
            private static StackLayout CreateRow() {
                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
            }

            /// <summary>
            /// Searches parentValues in order and returns the first VisualElement resource entry
            /// with the given key, so a nearer entry in that sequence wins over later ones. If
            /// parentValues is null or no element has the key, it reads the key from
            /// Application.Current.Resources. In every case the value found is cast to Style, so an
            /// entry of another type under that key throws InvalidCastException.
            /// </summary>
            private Style FindStyle(string key) {
                if (parentValues != null)
                {
                    foreach (object value in parentValues)
                    {
                        // Elements whose Resources is null are skipped, and so are
                        // non-VisualElement values.
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object found))
                            return (Style)found;
                    }
                }
                return (Style)Application.Current.Resources[key];
            }

            /// <summary>
            /// Returns the first non-null object registered under the name in the name scope of any
            /// BindableObject in parentValues, checked in order. It returns null when parentValues
            /// is null or when no scope has that name.
            /// </summary>
            private object FindReference(string name) {
                if (parentValues == null)
                    return null;
                foreach (object value in parentValues)
                {
                    if (value is BindableObject bindable)
                    {
                        // A bindable with no name scope yields null here, and the null-conditional
                        // call then skips it instead of throwing.
                        INameScope scope = NameScope.GetNameScope(bindable);
                        object found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }
        }
    }
}
