/*
 * Builds the Philippines scan preview page's whole view tree in code: a platform-chosen header, a
 * background image, and a scroll view over a form. The form holds three name entries, an ARC
 * number entry, two date rows and Confirm/Cancel buttons. Every entry, picker and button binds by
 * property path to the page's BindingContext, and the save behaviors receive member names. Style
 * keys resolve through GetStyle against application resources, so those keys must exist before the
 * page is built.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Shapes;

using BelveVel.Views.Base;
using Xamarin.Essentials;
using FFImageLoading.Helpers;
using BelveVel.Service;
using BelveVel.Models;
using Newtonsoft.Json;

namespace BelveVel.Views.New.Philippines
{
    public partial class ScanPreviewPage : ContentPage
    {
        /// <summary>
        /// Glyph strings shown through the "FontIcon" style; CreateIcon places them unchanged into
        /// a Label's Text.
        /// </summary>
        private const string NameIcon = "\uEA22";
        private const string CardIcon = "\uE900";
        private const string CalendarIcon = "\uE92D";

        /// <summary>
        /// The one built element kept in a field; every other view is reachable only through
        /// Content.
        /// </summary>
        private ScrollView ScrollView1;

        /// <summary>
        /// Page-level settings come first, then the tree is assembled bottom-up; Content is
        /// assigned last, so the page shows nothing until the whole tree exists.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(NavigationPage.HasNavigationBarProperty, false);
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Style = GetStyle("MainMenuOrModalBackgroundStyle");

            var rootLayout = new StackLayout();

            var iosHeader = new StackLayout
            {
                BackgroundColor = Color.FromRgb(198, 110, 0),
                Orientation = StackOrientation.Horizontal
            };
            iosHeader.Children.Add(new Button());
            var androidHeader = new StackLayout();
            rootLayout.Children.Add(Device.RuntimePlatform == Device.iOS ? (View)iosHeader : androidHeader);

            var contentGrid = new Grid();
            contentGrid.Children.Add(new Image { Style = GetStyle("MainMenuBackgroundImageStyle") });

            var formGrid = new Grid();
            formGrid.SetValue(UXDivers.Grial.Effects.ApplyIOSSafeAreaAsPaddingProperty, UXDivers.Grial.IOSSafeArea.Bottom);
            formGrid.SetValue(UXDivers.Grial.Effects.IOSSafeAreaBottomSizeProperty, (double?)15d);
            formGrid.Style = GetStyle("ResponsiveLandscapeMarginStyle");
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var formLayout = new StackLayout
            {
                Spacing = 30,
                Padding = new Thickness(30, 20),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(formLayout, 0);

            formLayout.Children.Add(CreateNameSection("Last Name", "LastName"));
            formLayout.Children.Add(CreateNameSection("Fist Name", "FirstName"));
            formLayout.Children.Add(CreateNameSection("Middle Name", "MidName"));

            var arcSection = new StackLayout { Orientation = StackOrientation.Vertical };
            arcSection.Children.Add(CreateTitle("ARC No"));
            var arcRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            arcRow.Children.Add(CreateIcon(CardIcon, 24));
            var arcEntry = CreateEntry("ARC", "ARC No");
            arcEntry.MaxLength = 10;
            arcEntry.Behaviors.Add(new ARCValidationBehavior());
            arcEntry.Behaviors.Add(new SaveMemberBehavior { Name = "ArcNo" });
            arcRow.Children.Add(arcEntry);
            arcSection.Children.Add(arcRow);
            formLayout.Children.Add(arcSection);

            formLayout.Children.Add(CreateDateCaption("ARC expiration date"));
            formLayout.Children.Add(CreateDateRow("ArcExpireDate", "ArcExpire"));
            formLayout.Children.Add(CreateDivider());

            formLayout.Children.Add(CreateDateCaption("Date of birth"));
            formLayout.Children.Add(CreateDateRow("Birthday", "BirthDay"));
            formLayout.Children.Add(CreateDivider());

            var buttonLayout = new StackLayout
            {
                Padding = new Thickness(20, 0, 20, 20),
                Spacing = 14,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(buttonLayout, 2);
            buttonLayout.Children.Add(CreateButton("Confirm", "NextCommand"));
            buttonLayout.Children.Add(CreateButton("Cancel", "BackCommand"));
            formLayout.Children.Add(buttonLayout);

            formGrid.Children.Add(formLayout);

            ScrollView1 = new ScrollView
            {
                StyleId = "ScrollView1",
                Content = formGrid
            };
            contentGrid.Children.Add(ScrollView1);

            rootLayout.Children.Add(contentGrid);
            Content = rootLayout;
        }

        private static Style GetStyle(string key)
        {
            // A key holding a non-Style value fails this cast at page construction.
            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// The same path serves as the TwoWay binding path and the save behavior's Name, so the
        /// saved member always matches the bound property; the title doubles as the placeholder.
        /// </summary>
        private static StackLayout CreateNameSection(string title, string path)
        {
            var section = new StackLayout { Orientation = StackOrientation.Vertical };
            section.Children.Add(CreateTitle(title));

            var inputRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            inputRow.Children.Add(CreateIcon(NameIcon, 24));
            var entry = CreateEntry(path, title);
            entry.Behaviors.Add(new SaveMemberBehavior { Name = path });
            inputRow.Children.Add(entry);
            section.Children.Add(inputRow);

            // The hint is added unconditionally; nothing here hides it once the field is filled.
            var hintLayout = new StackLayout();
            hintLayout.Children.Add(new Label
            {
                Margin = new Thickness(10, 10),
                Text = "Don't leave this blank",
                TextColor = Color.Blue
            });
            section.Children.Add(hintLayout);

            return section;
        }

        private static StackLayout CreateTitle(string title)
        {
            var layout = new StackLayout();
            layout.Children.Add(new Label
            {
                FontSize = 16,
                Text = title,
                TextColor = Color.White
            });
            return layout;
        }

        /// <summary>
        /// Callers pass 24 for name and card icons and 20 for calendar icons.
        /// </summary>
        private static Label CreateIcon(string glyph, double fontSize)
        {
            return new Label
            {
                FontSize = fontSize,
                Text = glyph,
                Style = GetStyle("FontIcon"),
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
        }

        private static Entry CreateEntry(string path, string placeholder)
        {
            var entry = new Entry
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Placeholder = placeholder,
                Style = GetStyle("SingleLineEntryStyle"),
                Opacity = 0.8
            };
            // TwoWay lets typing update the bound property and lets property changes refill the
            // entry.
            entry.SetBinding(Entry.TextProperty, new Binding(path, BindingMode.TwoWay));
            // A dynamic resource follows later changes to "OverImageTextColor", whereas the Style
            // is read once through GetStyle.
            entry.SetDynamicResource(Entry.PlaceholderColorProperty, "OverImageTextColor");
            return entry;
        }

        /// <summary>
        /// The -20 bottom margin cancels part of the form's 30 spacing: 30 - 20 leaves a 10-unit
        /// gap to the date row.
        /// </summary>
        private static Label CreateDateCaption(string text)
        {
            return new Label
            {
                Margin = new Thickness(0, 0, 0, -20),
                FontSize = 20,
                Text = text,
                Style = GetStyle("FontIcon"),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = 25
            };
        }

        /// <summary>
        /// The binding path and member name differ, e.g. "ArcExpireDate" and "ArcExpire". Both
        /// pickers are built, but only one is added.
        /// </summary>
        private static StackLayout CreateDateRow(string path, string memberName)
        {
            var row = new StackLayout
            {
                Margin = new Thickness(0, 0, 0, -20),
                Orientation = StackOrientation.Horizontal
            };
            row.Children.Add(CreateIcon(CalendarIcon, 20));

            var datePicker = new DatePicker
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The display format comes from the binding context's DateFormat property.
            datePicker.SetBinding(DatePicker.FormatProperty, new Binding("DateFormat"));
            datePicker.SetBinding(DatePicker.DateProperty, new Binding(path, BindingMode.TwoWay));
            datePicker.Behaviors.Add(new SaveMemberDatePickerBehavior { Name = memberName });

            var monthYearPicker = new MonthYearPickerView();
            monthYearPicker.SetValue(MonthYearPickerView.NameProperty, memberName);
            monthYearPicker.BackgroundColor = Color.Transparent;
            monthYearPicker.SetBinding(MonthYearPickerView.DateProperty, new Binding(path, BindingMode.TwoWay));
            monthYearPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            monthYearPicker.VerticalOptions = LayoutOptions.FillAndExpand;

            // iOS gets the DatePicker and other platforms get the MonthYearPickerView; both bind
            // TwoWay to the same path.
            row.Children.Add(Device.RuntimePlatform == Device.iOS ? (View)datePicker : monthYearPicker);
            return row;
        }

        private static Line CreateDivider()
        {
            return new Line
            {
                X1 = 0,
                X2 = 1000,
                Stroke = new SolidColorBrush(Color.White)
            };
        }

        private static Button CreateButton(string text, string commandPath)
        {
            var button = new Button { Text = text };
            // Uses the default binding mode, so the command flows from the binding context to the
            // button.
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            button.Style = GetStyle("TranslucidButtonStyle");
            return button;
        }
    }
}
