// Stand-in for UXDivers.Grial's layout and input views (CardView, GridView, DynamicList, Checkbox, GrialNavigationBar, PlaceholderInput).
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public class CardView : Grid
    {
        public static readonly BindableProperty CornerRadiusProperty = Bp.Of<CardView, double>(nameof(CornerRadius));
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    // Lays out one view per item of ItemsSource, ColumnCount to a row, and follows collection changes.
    public class GridView : Grid
    {
        static readonly BindableProperty.BindingPropertyChangedDelegate Rebuild = (b, o, n) => ((GridView)b).Build();
        public static readonly BindableProperty ItemsSourceProperty = Bp.Of<GridView, IEnumerable>(nameof(ItemsSource), null, (b, o, n) =>
        {
            var g = (GridView)b;
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= g.Changed;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += g.Changed;
            g.Build();
        });
        public static readonly BindableProperty ItemTemplateProperty = Bp.Of<GridView, DataTemplate>(nameof(ItemTemplate), null, Rebuild);
        public static readonly BindableProperty ColumnCountProperty = Bp.Of<GridView, int>(nameof(ColumnCount), 1, Rebuild);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public int ColumnCount { get => (int)GetValue(ColumnCountProperty); set => SetValue(ColumnCountProperty, value); }

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => Build();

        protected virtual void OnItemView(View view, object item) { }

        void Build()
        {
            Children.Clear();
            ColumnDefinitions.Clear();
            int n = System.Math.Max(1, ColumnCount), i = 0;
            for (int c = 0; c < n; c++) ColumnDefinitions.Add(new ColumnDefinition());
            if (ItemsSource == null) return;
            foreach (var item in ItemsSource)
            {
                var t = ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, this) : ItemTemplate;
                var content = t?.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                OnItemView(view, item);
                Children.Add(view, i % n, i / n);
                i++;
            }
        }
    }

    public class DividerConfiguration
    {
        public double DividerTop { get; set; }
        public double DividerBottom { get; set; }
    }

    // A one-column list whose item taps run SelectionChangedCommand with the tapped item.
    public class DynamicList : GridView
    {
        public static readonly BindableProperty SelectionChangedCommandProperty = Bp.Of<DynamicList, ICommand>(nameof(SelectionChangedCommand));
        public ICommand SelectionChangedCommand { get => (ICommand)GetValue(SelectionChangedCommandProperty); set => SetValue(SelectionChangedCommandProperty, value); }
        public bool AllowLongPress { get; set; }
        public DividerConfiguration DividerConfiguration { get; set; }

        protected override void OnItemView(View view, object item)
        {
            var d = DividerConfiguration;
            if (d != null) view.Margin = new Thickness(0, d.DividerTop, 0, d.DividerBottom);
            view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { if (SelectionChangedCommand?.CanExecute(item) == true) SelectionChangedCommand.Execute(item); }) });
        }
    }

    // A Forms CheckBox beside the content; tapping anywhere on it toggles IsChecked.
    public class Checkbox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = Bp.Of<Checkbox, bool>(nameof(IsChecked), false, null, BindingMode.TwoWay);
        public bool IsChecked { get => (bool)GetValue(IsCheckedProperty); set => SetValue(IsCheckedProperty, value); }

        public Checkbox()
        {
            ControlTemplate = new ControlTemplate(() =>
            {
                var box = new CheckBox { VerticalOptions = LayoutOptions.Center };
                box.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));
                return new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Children = { box, new ContentPresenter() } };
            });
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }
    }

    // Takes its background from the NavigationPage that hosts it.
    public class GrialNavigationBar : Grid
    {
        static readonly BindableProperty.BindingPropertyChangedDelegate Apply = (b, o, n) => ((GrialNavigationBar)b).ApplyBar();
        public static readonly BindableProperty UseNavigationPageBarBackgroundColorProperty = Bp.Of<GrialNavigationBar, bool>(nameof(UseNavigationPageBarBackgroundColor), false, Apply);
        public static readonly BindableProperty UseNavigationPageBarBackgroundGradientProperty = Bp.Of<GrialNavigationBar, bool>(nameof(UseNavigationPageBarBackgroundGradient), false, Apply);
        public bool UseNavigationPageBarBackgroundColor { get => (bool)GetValue(UseNavigationPageBarBackgroundColorProperty); set => SetValue(UseNavigationPageBarBackgroundColorProperty, value); }
        public bool UseNavigationPageBarBackgroundGradient { get => (bool)GetValue(UseNavigationPageBarBackgroundGradientProperty); set => SetValue(UseNavigationPageBarBackgroundGradientProperty, value); }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            ApplyBar();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            ApplyBar();
        }

        void ApplyBar()
        {
            Element e = this;
            while (e != null && !(e is NavigationPage)) e = e.Parent;
            var nav = e as NavigationPage ?? Application.Current?.MainPage as NavigationPage;
            if (nav == null) return;
            if (UseNavigationPageBarBackgroundColor) BackgroundColor = nav.BarBackgroundColor;
            if (UseNavigationPageBarBackgroundGradient && nav.BarBackground != null) Background = nav.BarBackground;
        }
    }

    // An Entry with Grial's decoration properties; TextChangedCommand runs with the new text.
    public class PlaceholderInput : Entry
    {
        public static readonly BindableProperty TextChangedCommandProperty = Bp.Of<PlaceholderInput, ICommand>(nameof(TextChangedCommand));
        public ICommand TextChangedCommand { get => (ICommand)GetValue(TextChangedCommandProperty); set => SetValue(TextChangedCommandProperty, value); }
        public bool ShowBorder { get; set; } = true;
        public Color BorderBottomColor { get; set; }
        public string IconLeftFamily { get; set; }
        public string IconRightFamily { get; set; }
        public Color IconRightColor { get; set; }
        public Color HelperColor { get; set; }
        public Color? InputBackgroundColor { get; set; }
        public Thickness Padding { get; set; }

        public PlaceholderInput()
        {
            TextChanged += (s, e) => { if (TextChangedCommand?.CanExecute(e.NewTextValue) == true) TextChangedCommand.Execute(e.NewTextValue); };
        }
    }
}
