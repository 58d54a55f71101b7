/*
 * Builds in code the cell used for each order row in a list: a rounded Grial CardView holding a
 * status image, the order number and status, and a column of caption/value detail rows, followed
 * by a strip of tappable image buttons. LoadDataTemplate puts together the pieces made by the
 * Create* helpers and wraps them in a ViewCell. Row values come from bindings on the cell's
 * BindingContext. Tap commands come instead from the BindingContext of the element named by
 * ListViewName. FindStyle and FindReference resolve styles and that element by walking
 * parentValues in order.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BelveVel.Views.New.Vietnam
{
    public partial class OrderListPage : ContentPage
    {
        private sealed partial class bl
        {
            private const string LabelBoldStyleKey = "LabelBoldStyle";
            private const string ListViewName = "MyListView1";

            /// <summary>
            /// Returns a fresh ViewCell with its own view tree on every call, so no row shares
            /// views or bindings with another. The card is a grid with two auto-height rows and one
            /// star row; the helpers place themselves with Grid.SetRow, so the order they are added
            /// in sets only their drawing order. In row 1, for example, the status layout is added
            /// after the order number and is drawn over it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new CardView();
                card.SetValue(CardView.CornerRadiusProperty, 30.0);
                card.SetValue(CardView.RowSpacingProperty, 2.0);
                card.SetValue(CardView.ColumnSpacingProperty, 6.0);
                card.SetValue(CardView.PaddingProperty, new Thickness(12));
                card.Margin = new Thickness(0, 0, 0, 0);
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                card.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                card.Children.Add(CreateStatusLineLayout());
                card.Children.Add(CreateOrderNumberLayout());
                card.Children.Add(CreateStatusLayout());
                card.Children.Add(CreateDetailsLayout());

                // The action strip sits outside the card, so it stays below the card rather than
                // inside its grid rows.
                var content = new StackLayout
                {
                    Padding = new Thickness(5, 5, 0, 5),
                    Spacing = 10
                };
                content.Children.Add(card);
                content.Children.Add(CreateActionsLayout());

                return new ViewCell { View = content };
            }

            /// <summary>
            /// Static because it needs neither FindStyle nor FindReference; the image source comes
            /// only from the row's status_line property.
            /// </summary>
            private static StackLayout CreateStatusLineLayout()
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(layout, 0);
                Grid.SetColumn(layout, 0);
                Grid.SetColumnSpan(layout, 3);

                var statusLineImage = new Image { WidthRequest = 300 };
                statusLineImage.SetBinding(Image.SourceProperty, "status_line");
                layout.Children.Add(statusLineImage);
                return layout;
            }

            /// <summary>
            /// The caption is fixed text and the value binds to the row's OrderNo. Both labels set
            /// colour, weight and size inline as well as a style looked up by key; when the lookup
            /// finds nothing, the style is null and only the inline values apply.
            /// </summary>
            private StackLayout CreateOrderNumberLayout()
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(layout, 1);
                Grid.SetColumn(layout, 0);
                Grid.SetColumnSpan(layout, 4);

                var captionLabel = new Label
                {
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    Style = FindStyle(LabelBoldStyleKey),
                    Text = "Mã đơn:"
                };
                layout.Children.Add(captionLabel);

                var orderNoLabel = new Label
                {
                    TextColor = Color.Green,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 19,
                    Style = FindStyle(LabelBoldStyleKey)
                };
                orderNoLabel.SetBinding(Label.TextProperty, "OrderNo");
                layout.Children.Add(orderNoLabel);
                return layout;
            }

            /// <summary>
            /// HorizontalOptions EndAndExpand pushes the status to the right of row 1. The
            /// ShowStatus binding hides the label entirely when false, even if Status has text.
            /// </summary>
            private static StackLayout CreateStatusLayout()
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetRow(layout, 1);
                Grid.SetColumn(layout, 2);
                Grid.SetColumnSpan(layout, 2);

                var statusLabel = new Label { FontSize = 18 };
                statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
                statusLabel.SetBinding(Label.TextProperty, "Status");
                statusLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowStatus");
                layout.Children.Add(statusLabel);
                return layout;
            }

            /// <summary>
            /// Stacks the detail rows in the card's star-height row. The bank, account and ID rows
            /// pass a visibility path so each can be hidden per order. The rows given null for that
            /// path are always shown, since IsVisible defaults to true.
            /// </summary>
            private StackLayout CreateDetailsLayout()
            {
                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(details, 2);
                Grid.SetColumn(details, 0);
                Grid.SetColumnSpan(details, 4);

                details.Children.Add(CreateDetailRow(null, "Thời gian chuyển tiền:", "TransferTime"));
                details.Children.Add(CreateDetailRow(null, "Mã đóng tiền:", "PinCode"));
                details.Children.Add(CreateDetailRow(null, "Tên người nhận:", "RecipientName"));
                details.Children.Add(CreateDetailRow("ShowBank", "Ngân hàng:", "BankName"));
                details.Children.Add(CreateDetailRow("ShowBankAccount", "Số tài khoản:", "BankAccount"));
                details.Children.Add(CreateDetailRow("ShowUserID", "Số Chứng minh nhân dân:", "RecipientId"));
                details.Children.Add(CreateDetailRow(null, "Số tiền chuyển đổi:", "TransferAmount"));
                details.Children.Add(CreateDetailRow(null, "Tổng tiền (NTD):", "TotalAmount"));

                // The rate row is built with the shared helper and then extended, so it ends up
                // with four children: caption, rate value, bank icon and chat frame.
                var rateRow = CreateDetailRow(null, "Tỷ giá:", "Rate");

                var bankIcon = new Image { HeightRequest = 20, WidthRequest = 70 };
                bankIcon.SetBinding(Image.SourceProperty, "BankIcon");
                rateRow.Children.Add(bankIcon);

                var chatImage = new Image
                {
                    Source = "chat_vn",
                    WidthRequest = 70,
                    BackgroundColor = Color.FromRgb(251, 238, 222)
                };
                // The chat image's visibility binds to isShowCustomer. The frame around it has no
                // binding of its own, so its 80-unit left padding stays in the layout even when
                // the image is hidden.
                chatImage.SetBinding(VisualElement.IsVisibleProperty, "isShowCustomer");

                var chatFrame = new Frame
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    CornerRadius = 6,
                    BorderColor = Color.Transparent,
                    Padding = new Thickness(80, 0, 0, 0),
                    HasShadow = false,
                    Content = chatImage
                };
                rateRow.Children.Add(chatFrame);

                details.Children.Add(rateRow);
                return details;
            }

            /// <summary>
            /// Each row is a horizontal pair of labels: a fixed caption and a value bound to
            /// valuePath on the row's data. When visibilityPath is given, it binds the whole row's
            /// IsVisible, so caption and value hide together. For example,
            /// CreateDetailRow("ShowBank", caption, "BankName") hides both labels when ShowBank is
            /// false.
            /// </summary>
            private StackLayout CreateDetailRow(string visibilityPath, string caption, string valuePath)
            {
                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                if (visibilityPath != null)
                {
                    row.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
                }

                var captionLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 16,
                    Style = FindStyle(LabelBoldStyleKey),
                    Text = caption
                };
                row.Children.Add(captionLabel);

                var valueLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 16
                };
                valueLabel.SetBinding(Label.TextProperty, valuePath);
                row.Children.Add(valueLabel);
                return row;
            }

            private StackLayout CreateActionsLayout()
            {
                var actions = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // The parameter path "OrderNo" passes only the order number to the command, while
                // "." passes the whole row object.
                actions.Children.Add(CreateActionButton("fb_button2.png", "IsShowFB", "ShareFBCommand", "OrderNo"));
                actions.Children.Add(CreateActionButton("atm_button2", "IsShowATM", "BankAccountCommand", "."));
                actions.Children.Add(CreateActionButton("barcode_button2", "IsShowBarcode", "BarcodeCommand", "OrderNo"));
                actions.Children.Add(CreateActionButton("fixuser2", "IsShowFixNameButton", "FixNameCommand", "."));
                return actions;
            }

            /// <summary>
            /// Builds an image that acts as a button. Its visibility binds to a flag on the row
            /// data. Its tap command, however, is bound through FindReference to the named list
            /// view with the path "BindingContext." plus commandName. A "BarcodeCommand" argument,
            /// for instance, resolves to the list view's BindingContext.BarcodeCommand, not a
            /// property of the row. If FindReference returns null, the binding has no explicit
            /// source and is resolved against the recognizer's own binding context.
            /// </summary>
            private Image CreateActionButton(string source, string visibilityPath, string commandName, string parameterPath)
            {
                var button = new Image
                {
                    Source = source,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 40
                };
                button.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);

                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext." + commandName, source: FindReference(ListViewName)));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, parameterPath);
                button.GestureRecognizers.Add(tap);
                return button;
            }

            /// <summary>
            /// Walks parentValues in order and returns on the first VisualElement whose Resources
            /// contain the key, so nearer entries win over later ones. Application resources are
            /// consulted only when no entry has the key. A found value that is not a Style gives
            /// null at once, without trying later entries or the application.
            /// </summary>
            private Style FindStyle(string key)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element
                        && element.Resources != null
                        && element.Resources.TryGetValue(key, out object value))
                    {
                        return value as Style;
                    }
                }

                if (Application.Current != null
                    && Application.Current.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue as Style;
                }

                // Reached when neither parentValues nor the application resources hold the key.
                // Callers then assign a null Style, leaving only the label's inline properties.
                return null;
            }

            /// <summary>
            /// Returns the first non-null match from the name scopes of the BindableObject entries
            /// in parentValues. Entries without a name scope are skipped through the
            /// null-conditional call, and it returns null when none holds the name.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        object found = NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

                return null;
            }
        }
    }
}
