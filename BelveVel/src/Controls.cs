/*
 * Custom Xamarin.Forms controls built in code: label, image and carousel subclasses plus two item
 * templates whose labels bind to properties of the item in their BindingContext. Rating derives
 * its text from two bindable properties, and DashboardItemTemplate mixes item bindings with one
 * binding back to its own TextColor.
 */
using Xamarin.Forms;

namespace BelveVel
{
    public class Badge : Label
    {
    }

    public class CircleCachedImage : Image
    {
        public static readonly BindableProperty BorderSizeProperty = BindableProperty.Create(nameof(BorderSize), typeof(double), typeof(CircleCachedImage), 0d);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CircleCachedImage), Color.Default);

        public double BorderSize { get => (double)GetValue(BorderSizeProperty); set => SetValue(BorderSizeProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }

    public class Rating : Label
    {
        /// <summary>
        /// Both properties share the Update callback, so changing either one rewrites Text.
        /// </summary>
        public static readonly BindableProperty MaxProperty = BindableProperty.Create(nameof(Max), typeof(int), typeof(Rating), 5, propertyChanged: Update);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Rating), 0d, propertyChanged: Update);

        public int Max { get => (int)GetValue(MaxProperty); set => SetValue(MaxProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>
        /// Builds Text as Value/Max, e.g. Value 3.5 and Max 5 give "3.5/5"; the double is formatted
        /// with the current culture, so some locales show a comma. The callback runs only on a
        /// change, so Text stays unset until one property leaves its default.
        /// </summary>
        static void Update(BindableObject b, object o, object n) => ((Rating)b).Text = ((Rating)b).Value + "/" + ((Rating)b).Max;
    }

    public class ExtendedCarouselView : CarouselView
    {
    }

    public class MessageItemTemplate : ContentView
    {
        /// <summary>
        /// Binds to Title, CreateDate and Content on the item; CreateDate appears with default
        /// formatting and Content is cut to two lines.
        /// </summary>
        public MessageItemTemplate()
        {
            var title = new Label { FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, "Title");
            var date = new Label { FontSize = 12 };
            date.SetBinding(Label.TextProperty, "CreateDate");
            var content = new Label { MaxLines = 2 };
            content.SetBinding(Label.TextProperty, "Content");
            Content = new StackLayout { Padding = new Thickness(15, 10), Children = { title, date, content } };
        }
    }

    public class DashboardItemTemplate : ContentView
    {
        public static readonly BindableProperty ShowBackgroundImageProperty = BindableProperty.Create(nameof(ShowBackgroundImage), typeof(bool), typeof(DashboardItemTemplate), true);
        public static readonly BindableProperty ShowBackgroundColorProperty = BindableProperty.Create(nameof(ShowBackgroundColor), typeof(bool), typeof(DashboardItemTemplate), true);
        public static readonly BindableProperty ShowiconColoredCircleBackgroundProperty = BindableProperty.Create(nameof(ShowiconColoredCircleBackground), typeof(bool), typeof(DashboardItemTemplate), false);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DashboardItemTemplate), Color.Default);

        public bool ShowBackgroundImage { get => (bool)GetValue(ShowBackgroundImageProperty); set => SetValue(ShowBackgroundImageProperty, value); }
        public bool ShowBackgroundColor { get => (bool)GetValue(ShowBackgroundColorProperty); set => SetValue(ShowBackgroundColorProperty, value); }
        public bool ShowiconColoredCircleBackground { get => (bool)GetValue(ShowiconColoredCircleBackgroundProperty); set => SetValue(ShowiconColoredCircleBackgroundProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }

        /// <summary>
        /// Each part binds to a member of the item: Image, Icon, Name, Badge, TapCommand and Page.
        /// </summary>
        public DashboardItemTemplate()
        {
            var image = new Image { HeightRequest = 40 };
            image.SetBinding(Image.SourceProperty, "Image");
            var icon = new Label { HorizontalTextAlignment = TextAlignment.Center };
            // A dynamic resource, so the icon font follows later changes to IconsFontFamily in the
            // resource dictionaries.
            icon.SetDynamicResource(Label.FontFamilyProperty, "IconsFontFamily");
            icon.SetBinding(Label.TextProperty, "Icon");
            var name = new Label { HorizontalTextAlignment = TextAlignment.Center };
            name.SetBinding(Label.TextProperty, "Name");
            // The source is the template itself, not the item, so the name color comes from the
            // TextColor property set on this template.
            name.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            var badge = new Badge { HorizontalTextAlignment = TextAlignment.Center, TextColor = Color.White, BackgroundColor = Color.Red };
            badge.SetBinding(Label.TextProperty, "Badge");
            // Hides the badge while the item's Badge value equals 0; any other value keeps it
            // visible.
            badge.Triggers.Add(new DataTrigger(typeof(Label)) { Binding = new Binding("Badge"), Value = 0, Setters = { new Setter { Property = IsVisibleProperty, Value = false } } });
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, "TapCommand");
            // Tapping anywhere on the stack runs the item's TapCommand with the item's Page as the
            // parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Page");
            Content = new StackLayout { Padding = 10, Children = { image, icon, name, badge }, GestureRecognizers = { tap } };
        }
    }
}
