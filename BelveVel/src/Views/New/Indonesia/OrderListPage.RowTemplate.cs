/*
 * Builds in code the row layout for an order list: a grid whose auto-width first column stacks two
 * icon labels and whose star-width second column shows the bound Id in bold. Which icon shows
 * depends on converters applied to the bound Progress value. Styles, the icon font and the
 * converters are looked up by key through FindResource, which checks the parent elements'
 * resources before the application's.
 */
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia {
    public partial class OrderListPage : ContentPage {
        private sealed partial class db {
            internal object LoadDataTemplate() {
                var grid = new Grid {
                    ColumnSpacing = 10,
                    RowSpacing = 0
                };
                // These attached values only place the grid when it is a child of another Grid.
                Grid.SetRow(grid, 0);
                Grid.SetColumn(grid, 0);
                // The Auto column shrinks to the icon width and the Star column takes all
                // remaining width for the id.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var incompleteIcon = new Label {
                    FontSize = 24,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "\uEA18",
                    FontFamily = (string)FindResource("IconsFontFamily"),
                    TextColor = Color.FromRgb(74, 144, 226)
                };
                // Both icons share column 0 and overlap, so the two converters together decide
                // which one appears for a given Progress.
                incompleteIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Progress", converter: (IValueConverter)FindResource("IncompleteConverter")));
                grid.Children.Add(incompleteIcon);

                var completeIcon = new Label {
                    FontSize = 24,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = "\uE938",
                    FontFamily = (string)FindResource("IconsFontFamily"),
                    TextColor = Color.FromRgb(126, 211, 33)
                };
                completeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("Progress", converter: (IValueConverter)FindResource("CompleteConverter")));
                grid.Children.Add(completeIcon);

                var idLabel = new Label {
                    Style = (Style)FindResource("LabelBoldStyle"),
                    VerticalOptions = LayoutOptions.Center
                };
                // Without this the id would default to column 0 and sit on top of the icons.
                Grid.SetColumn(idLabel, 1);
                idLabel.SetBinding(Label.TextProperty, "Id");
                grid.Children.Add(idLabel);

                return grid;
            }

            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        // Earlier entries in parentValues win over later ones and over application
                        // resources.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                // Casting a null result to string, Style or IValueConverter does not throw, so a
                // missing key leaves that property unset.
                return null;
            }
        }

        private sealed partial class dc {
            internal object[] parentValues;
            internal OrderListPage root;
        }
    }
}
