/*
 * Builds an order's list row in code: a ViewCell holding a vertical StackLayout with a CardView of
 * order details, then an Edit button row, then a row of tappable action icons and a Shared button.
 * Displayed text, images, colors and visibility flags are bound against the row's own binding
 * context. Every command binding instead uses the element named MyListView1 as its source and
 * reads the command from that element's BindingContext, so taps reach a page-level object while
 * the row supplies the parameter. FindResource and FindReference resolve styles and that named
 * element by walking parentValues in order, so they must be able to find them by the time
 * LoadDataTemplate runs.
 */
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines {
    public partial class OrderListPage : ContentPage {
        private sealed partial class OrderCellTemplate {
            /// <summary>
            /// Each call builds a complete new element tree and returns it typed as object, so no
            /// two cells share any view, recognizer or binding.
            /// </summary>
            internal object LoadDataTemplate() {
                ViewCell _ViewCell0;
                StackLayout _StackLayout0, _StackLayout1, _StackLayout2, _StackLayout3, _StackLayout4, _StackLayout5, _StackLayout6, _StackLayout7, _StackLayout8, _StackLayout9, _StackLayout10, _StackLayout11, _StackLayout12, _StackLayout13, _StackLayout14;
                CardView _CardView0;
                Label _Label0, _Label1, _Label2, _Label3, _Label4, _Label5, _Label6, _Label7, _Label8, _Label9, _Label10, _Label11, _Label12, _Label13, _Label14, _Label15, _Label16, _Label17;
                Image _Image0, _Image1, _Image2, _Image3, _Image4, _Image5, _Image6;
                TapGestureRecognizer _TapGestureRecognizer0, _TapGestureRecognizer1, _TapGestureRecognizer2, _TapGestureRecognizer3, _TapGestureRecognizer4;
                Frame _Frame0;
                Button _Button0, _Button1;

                _ViewCell0 = new ViewCell();
                // The cell gets its own name scope, so any name registered under it stays separate
                // from other cells and from the page.
                Xamarin.Forms.Internals.NameScope.SetNameScope(_ViewCell0, new Xamarin.Forms.Internals.NameScope());
                _StackLayout0 = new StackLayout {
                    Padding = new Thickness(5, 5, 0, 5),
                    Spacing = 10
                };
                // The CardView is filled like a grid: rows and columns are defined on it, and each
                // child is placed with the Grid.SetRow and Grid.SetColumn attached properties.
                _CardView0 = new CardView {
                    CornerRadius = 30,
                    RowSpacing = 2,
                    ColumnSpacing = 6,
                    Padding = new Thickness(12),
                    Margin = new Thickness(0, 0, 0, 0)
                };
                // The first two rows size to their content (status image, then order number and
                // status), and the star row gives all remaining height to the details stack in row
                // 2.
                _CardView0.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                _CardView0.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                _CardView0.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                _CardView0.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                _StackLayout1 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(_StackLayout1, 0);
                Grid.SetColumn(_StackLayout1, 0);
                Grid.SetColumnSpan(_StackLayout1, 3);
                _Image0 = new Image {
                    WidthRequest = 270
                };
                // The status_line value becomes the image source, so each order can show its own
                // status graphic at a fixed requested width of 270.
                _Image0.SetBinding(Image.SourceProperty, new Binding("status_line"));
                _StackLayout1.Children.Add(_Image0);
                _CardView0.Children.Add(_StackLayout1);

                _StackLayout2 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // StackLayout2 and StackLayout3 both sit in row 1. StartAndExpand keeps the order
                // number on the left and EndAndExpand pushes the status text to the right, so the
                // two share the line.
                Grid.SetRow(_StackLayout2, 1);
                Grid.SetColumn(_StackLayout2, 0);
                Grid.SetColumnSpan(_StackLayout2, 4);
                // The string "Bold" goes through the library converter to produce the
                // FontAttributes value, the same path a markup attribute takes.
                _Label0 = new Label {
                    TextColor = Color.Green,
                    FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold"),
                    FontSize = 19
                };
                // Style is assigned after TextColor and FontSize were set directly. Directly set
                // values outrank style setters, so green and size 19 stay whatever LabelBoldStyle
                // holds. If the key is not found, FindResource returns null and the label simply
                // has no style.
                _Label0.Style = (Style)FindResource("LabelBoldStyle");
                _Label0.SetBinding(Label.TextProperty, new Binding("OrderNo"));
                _StackLayout2.Children.Add(_Label0);
                _CardView0.Children.Add(_StackLayout2);

                _StackLayout3 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                Grid.SetRow(_StackLayout3, 1);
                Grid.SetColumn(_StackLayout3, 2);
                Grid.SetColumnSpan(_StackLayout3, 2);
                _Label1 = new Label();
                // The text color is bound rather than fixed, so StatusColor on each item decides
                // how that order's Status text is colored.
                _Label1.SetBinding(Label.TextColorProperty, new Binding("StatusColor"));
                _Label1.FontSize = 18;
                _Label1.SetBinding(Label.TextProperty, new Binding("Status"));
                _StackLayout3.Children.Add(_Label1);
                _CardView0.Children.Add(_StackLayout3);

                // Vertical stack in the star row that holds one horizontal caption-and-value line
                // per detail, in the order they are added below.
                _StackLayout4 = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(_StackLayout4, 2);
                Grid.SetColumn(_StackLayout4, 0);
                Grid.SetColumnSpan(_StackLayout4, 4);

                // Each detail line pairs a bold caption with a plain value. Some captions are
                // bound (Text90, Text93, Text94, Text95, Text92), so the item supplies them.
                // Others are fixed strings, such as "Mini-mart pin code".
                _StackLayout5 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                _Label2 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label2.Style = (Style)FindResource("LabelBoldStyle");
                _Label2.SetBinding(Label.TextProperty, new Binding("Text90"));
                _StackLayout5.Children.Add(_Label2);
                _Label3 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label3.SetBinding(Label.TextProperty, new Binding("TransferTime"));
                _StackLayout5.Children.Add(_Label3);
                _StackLayout4.Children.Add(_StackLayout5);

                _StackLayout6 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                _Label4 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label4.Style = (Style)FindResource("LabelBoldStyle");
                _Label4.Text = "Mini-mart pin code";
                _StackLayout6.Children.Add(_Label4);
                _Label5 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label5.SetBinding(Label.TextProperty, new Binding("PinCode"));
                _StackLayout6.Children.Add(_Label5);
                _StackLayout4.Children.Add(_StackLayout6);

                _StackLayout7 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // StackLayout7 and StackLayout8 bind IsVisible to the same ShowPassword value, so
                // the two red lines always appear or disappear together.
                _StackLayout7.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPassword"));
                _Label6 = new Label {
                    TextColor = Color.Red,
                    FontSize = 18
                };
                _Label6.Style = (Style)FindResource("LabelBoldStyle");
                _Label6.Text = "Reference number";
                _StackLayout7.Children.Add(_Label6);
                _Label7 = new Label {
                    TextColor = Color.Red,
                    FontSize = 18
                };
                _Label7.SetBinding(Label.TextProperty, new Binding("Password"));
                _StackLayout7.Children.Add(_Label7);
                _StackLayout4.Children.Add(_StackLayout7);

                _StackLayout8 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                _StackLayout8.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowPassword"));
                _Label8 = new Label {
                    TextColor = Color.Red,
                    FontSize = 18
                };
                _Label8.Style = (Style)FindResource("LabelBoldStyle");
                _Label8.Text = "Withdrawal";
                _StackLayout8.Children.Add(_Label8);
                _Label9 = new Label {
                    TextColor = Color.Red,
                    FontSize = 18
                };
                _Label9.SetBinding(Label.TextProperty, new Binding("PaymentModeString"));
                _StackLayout8.Children.Add(_Label9);
                _StackLayout4.Children.Add(_StackLayout8);

                _StackLayout9 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // This line uses size 16 for both caption and value, while the other detail lines
                // use 18.
                _Label10 = new Label {
                    TextColor = Color.Black,
                    FontSize = 16
                };
                _Label10.Style = (Style)FindResource("LabelBoldStyle");
                _Label10.SetBinding(Label.TextProperty, new Binding("Text93"));
                _StackLayout9.Children.Add(_Label10);
                _Label11 = new Label {
                    TextColor = Color.Black,
                    FontSize = 16
                };
                _Label11.SetBinding(Label.TextProperty, new Binding("RecipientName"));
                _StackLayout9.Children.Add(_Label11);
                _StackLayout4.Children.Add(_StackLayout9);

                _StackLayout10 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                _Label12 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label12.Style = (Style)FindResource("LabelBoldStyle");
                _Label12.SetBinding(Label.TextProperty, new Binding("Text94"));
                _StackLayout10.Children.Add(_Label12);
                _Label13 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label13.SetBinding(Label.TextProperty, new Binding("TransferAmount"));
                _StackLayout10.Children.Add(_Label13);
                _StackLayout4.Children.Add(_StackLayout10);

                _StackLayout11 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                _Label14 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label14.Style = (Style)FindResource("LabelBoldStyle");
                _Label14.SetBinding(Label.TextProperty, new Binding("Text95"));
                _StackLayout11.Children.Add(_Label14);
                _Label15 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label15.SetBinding(Label.TextProperty, new Binding("TotalAmount"));
                _StackLayout11.Children.Add(_Label15);
                _StackLayout4.Children.Add(_StackLayout11);

                _StackLayout12 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                _Label16 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label16.Style = (Style)FindResource("LabelBoldStyle");
                _Label16.SetBinding(Label.TextProperty, new Binding("Text92"));
                _StackLayout12.Children.Add(_Label16);
                _Label17 = new Label {
                    TextColor = Color.Black,
                    FontSize = 18
                };
                _Label17.SetBinding(Label.TextProperty, new Binding("Rate"));
                _StackLayout12.Children.Add(_Label17);
                // The bank icon has a top margin of -35, which draws it 35 units above its slot in
                // the Rate line, at a requested 20 by 70 size.
                _Image1 = new Image {
                    HeightRequest = 20,
                    WidthRequest = 70,
                    Margin = new Thickness(0, -35, 0, 0)
                };
                _Image1.SetBinding(Image.SourceProperty, new Binding("BankIcon"));
                _StackLayout12.Children.Add(_Image1);
                // The frame expands toward the end of the Rate line and adds 70 units of left
                // padding, so the chat image sits at the right. Its transparent border and
                // disabled shadow leave only the image visible.
                _Frame0 = new Frame {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    CornerRadius = 6,
                    BorderColor = Color.Transparent,
                    Padding = new Thickness(70, 0, 0, 0),
                    HasShadow = false
                };
                // The image source is resolved from the name string through the library's
                // ImageSourceConverter. The background color is given as four color components,
                // the last being 1 for full opacity.
                _Image2 = new Image {
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("chat_order_ph"),
                    WidthRequest = 70,
                    BackgroundColor = new Color(0.9843137264251709, 0.9333333373069763, 0.8705882430076599, 1)
                };
                // The chat image, and with it the only way to fire ConnectCustomerCommand, is
                // shown only when isShowCustomer is true.
                _Image2.SetBinding(VisualElement.IsVisibleProperty, new Binding("isShowCustomer"));
                _TapGestureRecognizer0 = new TapGestureRecognizer();
                // FindReference searches parentValues again on every call. The path
                // "BindingContext.ConnectCustomerCommand" is read from the found element, not from
                // the row, while the parameter binding on the next line still reads OrderNo from
                // the row. If no element is found, the source passed is null.
                _TapGestureRecognizer0.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ConnectCustomerCommand", source: FindReference("MyListView1")));
                _TapGestureRecognizer0.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("OrderNo"));
                _Image2.GestureRecognizers.Add(_TapGestureRecognizer0);
                _Frame0.Content = _Image2;
                _StackLayout12.Children.Add(_Frame0);
                _StackLayout4.Children.Add(_StackLayout12);
                _CardView0.Children.Add(_StackLayout4);
                _StackLayout0.Children.Add(_CardView0);

                _StackLayout13 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                // When is_can_edit is false, the whole Edit row is hidden, not just disabled.
                _StackLayout13.SetBinding(VisualElement.IsVisibleProperty, new Binding("is_can_edit"));
                _Button0 = new Button();
                _Button0.Style = (Style)FindResource("PrimaryActionButtonStyle");
                // The Edit button passes the row's id as its parameter, while most other actions
                // pass OrderNo or the whole item.
                _Button0.SetBinding(Button.CommandParameterProperty, new Binding("id"));
                _Button0.SetBinding(Button.CommandProperty, new Binding("BindingContext.EditCommand", source: FindReference("MyListView1")));
                _Button0.Text = "Edit";
                _StackLayout13.Children.Add(_Button0);
                _StackLayout0.Children.Add(_StackLayout13);

                // Action row: each icon has its own visibility flag, so any subset can show.
                // EndAndExpand on the images spreads the visible ones along the line.
                _StackLayout14 = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                _Image3 = new Image {
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("fb_button3.png"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 40
                };
                // Tapping the button image fires ShareFBCommand with the order number, and only
                // when IsShowFB makes the image visible.
                _Image3.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowFB"));
                _TapGestureRecognizer1 = new TapGestureRecognizer();
                _TapGestureRecognizer1.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ShareFBCommand", source: FindReference("MyListView1")));
                _TapGestureRecognizer1.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("OrderNo"));
                _Image3.GestureRecognizers.Add(_TapGestureRecognizer1);
                _StackLayout14.Children.Add(_Image3);

                _Image4 = new Image {
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("atm_button3"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 40
                };
                _Image4.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowATM"));
                _TapGestureRecognizer2 = new TapGestureRecognizer();
                _TapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.BankAccountCommand", source: FindReference("MyListView1")));
                // The "." path passes the whole row item as the parameter. The ATM, fix-name and
                // Shared actions receive the item itself, while the Facebook and barcode actions
                // receive only OrderNo.
                _TapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                _Image4.GestureRecognizers.Add(_TapGestureRecognizer2);
                _StackLayout14.Children.Add(_Image4);

                _Image5 = new Image {
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("barcode_button3"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 40
                };
                // IsShowBarcode controls this image, and tapping it sends OrderNo to
                // BarcodeCommand.
                _Image5.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowBarcode"));
                _TapGestureRecognizer3 = new TapGestureRecognizer();
                _TapGestureRecognizer3.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.BarcodeCommand", source: FindReference("MyListView1")));
                _TapGestureRecognizer3.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("OrderNo"));
                _Image5.GestureRecognizers.Add(_TapGestureRecognizer3);
                _StackLayout14.Children.Add(_Image5);

                _Image6 = new Image {
                    Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("fixuser3"),
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    HeightRequest = 40
                };
                // IsShowFixNameButton controls this image, and tapping it sends the whole item to
                // FixNameCommand.
                _Image6.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowFixNameButton"));
                _TapGestureRecognizer4 = new TapGestureRecognizer();
                _TapGestureRecognizer4.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.FixNameCommand", source: FindReference("MyListView1")));
                _TapGestureRecognizer4.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                _Image6.GestureRecognizers.Add(_TapGestureRecognizer4);
                _StackLayout14.Children.Add(_Image6);

                _Button1 = new Button {
                    HeightRequest = 40
                };
                // The Shared button is a real Button rather than a tapped image. It takes
                // PrimaryActionButtonStyle like Edit, and its visibility is bound to IsShowShared.
                _Button1.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShowShared"));
                _Button1.Style = (Style)FindResource("PrimaryActionButtonStyle");
                _Button1.SetBinding(Button.CommandParameterProperty, new Binding("."));
                _Button1.SetBinding(Button.CommandProperty, new Binding("BindingContext.SharedOrderCommand", source: FindReference("MyListView1")));
                _Button1.Text = "Shared";
                _StackLayout14.Children.Add(_Button1);
                _StackLayout0.Children.Add(_StackLayout14);

                // The finished tree is attached as the cell's view only after every child has been
                // added, and the cell is returned to the caller.
                _ViewCell0.View = _StackLayout0;
                return _ViewCell0;
            }

            /// <summary>
            /// Checks each entry in parentValues in order and returns the first match from a
            /// VisualElement whose Resources contain the key. Entries that are not VisualElements,
            /// or that have no Resources, are skipped. If nothing matches, it falls back to
            /// application-level resources when an application exists, and otherwise returns null.
            /// </summary>
            object FindResource(string key) {
                foreach (var value in parentValues) {
                    if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                        return resource;
                }
                // Application.Current may be null. The null-conditional check then skips the
                // fallback, and the method returns null instead of throwing.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appResource))
                    return appResource;
                return null;
            }

            /// <summary>
            /// Looks the name up in the name scope of each BindableObject in parentValues, in
            /// order, and returns the first element found. Entries that are not bindable objects,
            /// or that have no name scope, are skipped, and the method returns null when no scope
            /// knows the name.
            /// </summary>
            object FindReference(string name) {
                foreach (var value in parentValues) {
                    if (value is BindableObject bindable) {
                        // GetNameScope can return null for an object without a scope. The
                        // null-conditional call turns that into a null result, so the loop moves
                        // on to the next entry.
                        var found = Xamarin.Forms.Internals.NameScope.GetNameScope(bindable)?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }
        }
    }
}
