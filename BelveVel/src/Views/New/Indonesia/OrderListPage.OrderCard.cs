/*
 * Builds the cell shown for each order in the order list, in code rather than markup.
 * LoadDataTemplate assembles a rounded card and a row of image buttons beneath it. The card shows
 * a status image, the order number with a colored status, and a block of caption and value lines.
 * Each displayed value is bound by path, through WithBinding, to the cell's binding context, which
 * is the order item, and InGrid places the card's children. Each tap recognizer from
 * CreateListCommandTap takes its command from MyListView1's binding context but its parameter from
 * the row's item, so one command serves every row and still learns which row was tapped.
 */
using Syncfusion.ListView.XForms;
using BelveVel.ViewModels;
using UXDivers.Grial;
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia
{
    public partial class OrderListPage : ContentPage
    {
        /// <summary>
        /// Builds new controls each time it runs, so no control is shared between rows. Nothing is
        /// filled in here: every value arrives through bindings once an order item becomes the
        /// cell's binding context.
        /// </summary>
        private ViewCell LoadDataTemplate()
        {
            // The card is a grid of three rows, the first two sized to their content and the last
            // taking the remaining height. Row 0 holds the status image, row 1 the order number
            // with the status text pushed toward the end, and row 2 the detail block. Each wrapper
            // gets its cell position from InGrid before the Children initializer adds it to the
            // card. The status label carries two bindings from nested WithBinding calls, one for
            // its color and one for its text.
            CardView CustomTemplate = new CardView
            {
                CornerRadius = 30d,
                RowSpacing = 5d,
                ColumnSpacing = 6d,
                Padding = new Thickness(12),
                Margin = new Thickness(0, 0, 0, 0),
                RowDefinitions =
        {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
        },
                ColumnDefinitions =
        {
                new ColumnDefinition { Width = GridLength.Star }
        },
                Children =
        {
                InGrid(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children =
                    {
                        WithBinding(new Image()
                        {
                            WidthRequest = 270,
                        }, Image.SourceProperty, "status_line"),
                    }
                }, 0, 0, 3),
                InGrid(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children =
                    {
                        WithBinding(new Label
                        {
                            TextColor = Color.Green,
                            FontAttributes = FontAttributes.Bold,
                            FontSize = 20,
                            Style = (Style)Application.Current.Resources["LabelBoldStyle"]
                        }, Label.TextProperty, "OrderNo"),
                    }
                }, 1, 0, 4),
                InGrid(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Children =
                    {
                        WithBinding(WithBinding(new Label
                        {
                            FontSize = 18,
                        }, Label.TextColorProperty, "StatusColor"), Label.TextProperty, "Status"),
                    }
                }, 1, 2, 2),
                InGrid(new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    Children =
                    {
                        new StackLayout
                        {
                            // Each detail line pairs a bold caption with a plain value, and both
                            // come from the item. The caption binds to one of the TextNN
                            // properties and the value to a named field, so this code fixes no
                            // caption wording. The seven lines share this shape. The last line
                            // also holds the rate, a bank icon lifted 45 units by its negative top
                            // margin, and a chat image. Tapping the chat image runs
                            // ConnectCustomerCommand with the order number, and isShowCustomer
                            // controls its visibility.
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                    Style = (Style)Application.Current.Resources["LabelBoldStyle"],
                                }, Label.TextProperty, "Text90"),
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                }, Label.TextProperty, "TransferTime")
                            }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                    Style = (Style)Application.Current.Resources["LabelBoldStyle"],
                                }, Label.TextProperty, "Text91"),
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                }, Label.TextProperty, "PinCode")
                            }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                    Style = (Style)Application.Current.Resources["LabelBoldStyle"],
                                }, Label.TextProperty, "Text247"),
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                }, Label.TextProperty, "BankAccount")
                            }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                    Style = (Style)Application.Current.Resources["LabelBoldStyle"],
                                }, Label.TextProperty, "Text93"),
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                }, Label.TextProperty, "RecipientName")
                            }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                    Style = (Style)Application.Current.Resources["LabelBoldStyle"],
                                }, Label.TextProperty, "Text94"),
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                }, Label.TextProperty, "TransferAmount")
                            }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                    Style = (Style)Application.Current.Resources["LabelBoldStyle"],
                                }, Label.TextProperty, "Text95"),
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                }, Label.TextProperty, "TotalAmount")
                            }
                        },
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.StartAndExpand,
                            Children =
                            {
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                    Style = (Style)Application.Current.Resources["LabelBoldStyle"],
                                }, Label.TextProperty, "Text92"),
                                WithBinding(new Label
                                {
                                    FontSize = 18,
                                    TextColor = Color.Black,
                                }, Label.TextProperty, "Rate"),
                                WithBinding(new Image()
                                {
                                    HeightRequest = 20,
                                    WidthRequest = 70,
                                    Margin = new Thickness(0, -45, 0, 0),
                                }, Image.SourceProperty, "BankIcon"),
                                new Frame()
                                {
                                    HorizontalOptions = LayoutOptions.EndAndExpand,
                                    CornerRadius = 6f,
                                    BorderColor = Color.Transparent,
                                    Padding = new Thickness(0, 0, 0, 0),
                                    HasShadow = false,
                                    Content = WithBinding(new Image()
                                    {
                                        Source = "chat1",
                                        WidthRequest = 70,
                                        BackgroundColor = Color.Transparent,
                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                        Margin = new Thickness(85, 0, 0, 0),
                                        GestureRecognizers =
                                        {
                                            CreateListCommandTap("BindingContext.ConnectCustomerCommand", "OrderNo"),
                                        },
                                    }, VisualElement.IsVisibleProperty, "isShowCustomer")
                                },
                            }
                        },
                    }
                }, 2, 0, 4)
        } };

            // Stacks the card above a horizontal row of four image buttons, each shown only while
            // its item flag (IsShowFB, IsShowATM, IsShowBarcode, IsShowFixNameButton) is true. The
            // FB share and barcode buttons pass the item's OrderNo as the command parameter. The
            // ATM and fix-name buttons use the path ".", which passes the whole order item, so
            // those commands receive the object rather than a single field.
            StackLayout cellLayout = new StackLayout
            {
                Padding = new Thickness(5, 5, 0, 5),
                Spacing = 10,
                Children =
                {
                    CustomTemplate,
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        Children =
                        {
                            WithBinding(new Image()
                            {
                                Source = "fb_button1.png",
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                HeightRequest = 40,
                                GestureRecognizers =
                                {
                                    CreateListCommandTap("BindingContext.ShareFBCommand", "OrderNo"),
                                },
                            }, VisualElement.IsVisibleProperty, "IsShowFB"),
                            WithBinding(new Image()
                            {
                                Source = "atm_button1",
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                HeightRequest = 40,
                                GestureRecognizers =
                                {
                                    CreateListCommandTap("BindingContext.BankAccountCommand", "."),
                                },
                            }, VisualElement.IsVisibleProperty, "IsShowATM"),
                            WithBinding(new Image()
                            {
                                Source = "barcode_button1",
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                HeightRequest = 40,
                                GestureRecognizers =
                                {
                                    CreateListCommandTap("BindingContext.BarcodeCommand", "OrderNo"),
                                },
                            }, VisualElement.IsVisibleProperty, "IsShowBarcode"),
                            WithBinding(new Image()
                            {
                                Source = "fixuser1",
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                HeightRequest = 40,
                                GestureRecognizers =
                                {
                                    CreateListCommandTap("BindingContext.FixNameCommand", "."),
                                },
                            }, VisualElement.IsVisibleProperty, "IsShowFixNameButton"),
                        }
                    }
                }
            };

            // The outer stack becomes the cell's view, so the card and its button row form a
            // single list entry.
            return new ViewCell { View = cellLayout };
        }

        /// <summary>
        /// Makes a tap recognizer whose command and parameter resolve against different objects.
        /// commandPath starts at MyListView1, so a path such as "BindingContext.BarcodeCommand"
        /// reaches into the list view's binding context. parameterPath resolves against the row's
        /// own item.
        /// </summary>
        private TapGestureRecognizer CreateListCommandTap(string commandPath, string parameterPath)
        {
            TapGestureRecognizer tap = new TapGestureRecognizer();
            // The explicit Source makes this binding ignore the row's item. MyListView1 is read at
            // the moment the template runs, so the field must already hold the list view by then.
            // Example: "BindingContext.FixNameCommand" resolves to
            // MyListView1.BindingContext.FixNameCommand.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: MyListView1));
            // With no Source, the path resolves against the binding context the recognizer
            // inherits from the view it is attached to, which is the row's order item. "OrderNo"
            // then yields that item's OrderNo, and "." yields the item itself.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(parameterPath));
            return tap;
        }

        /// <summary>
        /// Sets one binding and returns the same object, so a control can be bound inline inside a
        /// collection initializer. The generic return type keeps the concrete control type, which
        /// lets calls nest to add more bindings, as the status label does for TextColor and then
        /// Text. The binding has no source, so its path is looked up on whatever binding context
        /// the target later receives.
        /// </summary>
        private static T WithBinding<T>(T target, BindableProperty property, string path) where T : BindableObject
        {
            // No mode is given, so the binding uses the default mode of the bound property.
            target.SetBinding(property, new Binding(path));
            return target;
        }

        /// <summary>
        /// Stores the row, column and column span as Grid attached properties on the view and
        /// returns it for inline use. The values only record a position. They decide placement once
        /// the view is a child of a grid-based parent such as the card, whose row and column
        /// definitions they refer to.
        /// </summary>
        private static T InGrid<T>(T view, int row, int column, int columnSpan) where T : View
        {
            // Row indexes count from zero, so 0 is the card's first, auto-sized row and 2 is its
            // last, star-sized row.
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            // The span counts columns from the starting column given above.
            Grid.SetColumnSpan(view, columnSpan);
            return view;
        }
    }
}
