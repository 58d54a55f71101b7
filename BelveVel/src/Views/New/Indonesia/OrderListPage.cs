/*
 * Builds in code the cell for an order list: a rounded card laid out as a grid, followed by a row
 * of tappable image buttons. The card holds a status-line image, the order number, a coloured
 * status and a column of caption/value lines with a bank icon and a chat image. Every shown value
 * is bound to the cell's binding context. Each tap command is bound through the list view found by
 * name, so the command comes from the list view's own binding context while the parameter comes
 * from the item. LoadDataTemplate drives the build through the helper factories, and the list view
 * is looked up before any tap binding is made.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using UXDivers.Grial;

namespace BelveVel.Views.New.Indonesia {
    public partial class OrderListPage : global::Xamarin.Forms.ContentPage {
        private sealed partial class dd {
            internal object LoadDataTemplate() {
                // The result becomes the source of every tap command binding below; it is null
                // when parentValues is null or no name scope holds "MyListView1".
                object listView = FindReference("MyListView1");

                var card = new CardView();
                card.SetValue(CardView.CornerRadiusProperty, 30d);
                card.SetValue(CardView.RowSpacingProperty, 5d);
                card.SetValue(CardView.ColumnSpacingProperty, 6d);
                card.SetValue(CardView.PaddingProperty, new Thickness(12d));
                card.SetValue(View.MarginProperty, new Thickness(0d, 0d, 0d, 0d));
                // Two content-sized rows hold the status image and the order number/status line;
                // the star row takes the remaining height for the details.
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                card.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                card.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var statusLineLayout = CreateRow(0, 0, 3, StackOrientation.Horizontal, LayoutOptions.StartAndExpand);
                var statusLineImage = new Image { WidthRequest = 270d };
                statusLineImage.SetBinding(Image.SourceProperty, "status_line");
                statusLineLayout.Children.Add(statusLineImage);
                card.Children.Add(statusLineLayout);

                var orderNoLayout = CreateRow(1, 0, 4, StackOrientation.Horizontal, LayoutOptions.StartAndExpand);
                var orderNoLabel = new Label { TextColor = Color.Green, FontAttributes = FontAttributes.Bold, FontSize = 20d };
                orderNoLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelBoldStyle");
                orderNoLabel.SetBinding(Label.TextProperty, "OrderNo");
                orderNoLayout.Children.Add(orderNoLabel);
                card.Children.Add(orderNoLayout);

                // Shares row 1 with the order number; EndAndExpand pushes the status text to the
                // right-hand end of the row.
                var statusLayout = CreateRow(1, 2, 2, StackOrientation.Horizontal, LayoutOptions.EndAndExpand);
                var statusLabel = new Label { FontSize = 18d };
                statusLabel.SetBinding(Label.TextColorProperty, "StatusColor");
                statusLabel.SetBinding(Label.TextProperty, "Status");
                statusLayout.Children.Add(statusLabel);
                card.Children.Add(statusLayout);

                var detailsLayout = CreateRow(2, 0, 4, StackOrientation.Vertical, LayoutOptions.StartAndExpand);
                // Caption paths such as "Text90" are bindings, not literal text, so each caption
                // also comes from the bound item.
                detailsLayout.Children.Add(CreateDetailLine("Text90", "TransferTime"));
                detailsLayout.Children.Add(CreateDetailLine("Text91", "PinCode"));
                detailsLayout.Children.Add(CreateDetailLine("Text247", "BankAccount"));
                detailsLayout.Children.Add(CreateDetailLine("Text93", "RecipientName"));
                detailsLayout.Children.Add(CreateDetailLine("Text94", "TransferAmount"));
                detailsLayout.Children.Add(CreateDetailLine("Text95", "TotalAmount"));

                // The rate line is built separately so the bank icon and chat image can be
                // appended to its row before it goes last into the details column.
                var rateLayout = CreateDetailLine("Text92", "Rate");
                // The negative top margin of 45 lifts the icon above its own slot, so it overlaps
                // the lines above it.
                var bankIcon = new Image { HeightRequest = 20d, WidthRequest = 70d, Margin = new Thickness(0d, -45d, 0d, 0d) };
                bankIcon.SetBinding(Image.SourceProperty, "BankIcon");
                rateLayout.Children.Add(bankIcon);

                var chatFrame = new Frame {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    CornerRadius = 6f,
                    BorderColor = Color.Transparent,
                    Padding = new Thickness(0d, 0d, 0d, 0d),
                    HasShadow = false
                };
                var chatImage = new Image {
                    Source = "chat1",
                    WidthRequest = 70d,
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(85d, 0d, 0d, 0d)
                };
                chatImage.SetBinding(VisualElement.IsVisibleProperty, "isShowCustomer");
                // The command path resolves on the list view, reaching the page-level binding
                // context, while "OrderNo" resolves against this cell's item.
                chatImage.GestureRecognizers.Add(CreateTap(listView, "BindingContext.ConnectCustomerCommand", "OrderNo"));
                chatFrame.Content = chatImage;
                rateLayout.Children.Add(chatFrame);
                detailsLayout.Children.Add(rateLayout);
                card.Children.Add(detailsLayout);

                var actionsLayout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand };
                actionsLayout.Children.Add(CreateActionButton("fb_button1.png", "IsShowFB", listView, "BindingContext.ShareFBCommand", "OrderNo"));
                // "." passes the whole item as the parameter, whereas the Facebook and barcode
                // buttons pass only OrderNo.
                actionsLayout.Children.Add(CreateActionButton("atm_button1", "IsShowATM", listView, "BindingContext.BankAccountCommand", "."));
                actionsLayout.Children.Add(CreateActionButton("barcode_button1", "IsShowBarcode", listView, "BindingContext.BarcodeCommand", "OrderNo"));
                actionsLayout.Children.Add(CreateActionButton("fixuser1", "IsShowFixNameButton", listView, "BindingContext.FixNameCommand", "."));

                var rootLayout = new StackLayout { Padding = new Thickness(5d, 5d, 0d, 5d), Spacing = 10d };
                rootLayout.Children.Add(card);
                rootLayout.Children.Add(actionsLayout);

                // The stack of card and button row is wrapped in a ViewCell, the cell type that
                // carries an arbitrary view.
                return new ViewCell { View = rootLayout };
            }

            /// <summary>
            /// Sets Grid attached properties on the new layout; they only take effect once it is
            /// added to the card grid.
            /// </summary>
            private static StackLayout CreateRow(int row, int column, int columnSpan, StackOrientation orientation, LayoutOptions horizontalOptions) {
                var layout = new StackLayout { Orientation = orientation, HorizontalOptions = horizontalOptions };
                Grid.SetRow(layout, row);
                Grid.SetColumn(layout, column);
                Grid.SetColumnSpan(layout, columnSpan);
                return layout;
            }

            /// <summary>
            /// Both labels are black at size 18, but only the caption takes LabelBoldStyle as a
            /// dynamic resource, so it follows later changes to that resource.
            /// </summary>
            private static StackLayout CreateDetailLine(string captionPath, string valuePath) {
                var layout = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.StartAndExpand };

                var captionLabel = new Label { TextColor = Color.Black, FontSize = 18d };
                captionLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelBoldStyle");
                captionLabel.SetBinding(Label.TextProperty, captionPath);
                layout.Children.Add(captionLabel);

                var valueLabel = new Label { TextColor = Color.Black, FontSize = 18d };
                valueLabel.SetBinding(Label.TextProperty, valuePath);
                layout.Children.Add(valueLabel);

                return layout;
            }

            /// <summary>
            /// visiblePath lets each item show or hide its own button; height is fixed at 40 and
            /// the width comes from the image.
            /// </summary>
            private static Image CreateActionButton(string source, string visiblePath, object listView, string commandPath, string parameterPath) {
                var image = new Image { Source = source, HorizontalOptions = LayoutOptions.EndAndExpand, HeightRequest = 40d };
                image.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                image.GestureRecognizers.Add(CreateTap(listView, commandPath, parameterPath));
                return image;
            }

            private static TapGestureRecognizer CreateTap(object listView, string commandPath, string parameterPath) {
                var tap = new TapGestureRecognizer();
                // The explicit source makes commandPath resolve against the list view rather than
                // the cell's own binding context.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: listView));
                // This binding has no source, so the parameter resolves against the cell's binding
                // context, the list item.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, parameterPath);
                return tap;
            }

            /// <summary>
            /// Walks parentValues in order and returns the first non-null match; entries that are
            /// not BindableObjects or have no name scope are skipped, and null is returned when
            /// nothing matches.
            /// </summary>
            private object FindReference(string name) {
                if (parentValues == null)
                    return null;
                foreach (object value in parentValues) {
                    if (value is BindableObject bindable) {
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
