// Stand-in for UXDivers.Grial's TabControl and TabItem: a strip of templated tab headers over the selected tab's content.
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public enum TabStripPlacement { Top, Bottom }

    public class TabSelectedEventArgs : EventArgs
    {
        public TabSelectedEventArgs(int index, TabItem tab) { Index = index; Tab = tab; }
        public int Index { get; }
        public TabItem Tab { get; }
    }

    [ContentProperty(nameof(Content))]
    public class TabItem : TemplatedView
    {
        static readonly BindableProperty.BindingPropertyChangedDelegate Look = (b, o, n) => ((TabItem)b).UpdateCurrent();

        public static readonly BindableProperty TextProperty = Bp.Of<TabItem, string>(nameof(Text));
        public static readonly BindableProperty TextColorProperty = Bp.Of<TabItem, Color>(nameof(TextColor), Color.Default, Look);
        public static readonly BindableProperty TextColorSelectedProperty = Bp.Of<TabItem, Color>(nameof(TextColorSelected), Color.Default, Look);
        public static readonly BindableProperty FontSizeProperty = Bp.Of<TabItem, double>(nameof(FontSize), 14d);
        public static readonly BindableProperty IconTextColorProperty = Bp.Of<TabItem, Color>(nameof(IconTextColor), Color.Default, Look);
        public static readonly BindableProperty IconTextColorSelectedProperty = Bp.Of<TabItem, Color>(nameof(IconTextColorSelected), Color.Default, Look);
        public static readonly BindableProperty IconTextFontFamilyProperty = Bp.Of<TabItem, string>(nameof(IconTextFontFamily));
        public static readonly BindableProperty IconTextFontSizeProperty = Bp.Of<TabItem, double>(nameof(IconTextFontSize), 14d);
        public static readonly BindableProperty BadgeTextProperty = Bp.Of<TabItem, string>(nameof(BadgeText));
        public static readonly BindableProperty BadgeTextColorProperty = Bp.Of<TabItem, Color>(nameof(BadgeTextColor), Color.Default);
        public static readonly BindableProperty BadgeBackgroundColorProperty = Bp.Of<TabItem, Color>(nameof(BadgeBackgroundColor), Color.Default);
        public static readonly BindableProperty IsSelectedProperty = Bp.Of<TabItem, bool>(nameof(IsSelected), false, Look);
        public static readonly BindableProperty CurrentTextColorProperty = Bp.Of<TabItem, Color>(nameof(CurrentTextColor), Color.Default);
        public static readonly BindableProperty CurrentIconTextColorProperty = Bp.Of<TabItem, Color>(nameof(CurrentIconTextColor), Color.Default);
        public static readonly BindableProperty CurrentIconTextProperty = Bp.Of<TabItem, string>(nameof(CurrentIconText));
        public static readonly BindableProperty CurrentIconImageProperty = Bp.Of<TabItem, ImageSource>(nameof(CurrentIconImage));
        public static readonly BindableProperty ContentProperty = Bp.Of<TabItem, View>(nameof(Content), null, (b, o, n) => ((TabItem)b).Owner?.Build());

        internal TabControl Owner;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color TextColorSelected { get => (Color)GetValue(TextColorSelectedProperty); set => SetValue(TextColorSelectedProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public Color IconTextColor { get => (Color)GetValue(IconTextColorProperty); set => SetValue(IconTextColorProperty, value); }
        public Color IconTextColorSelected { get => (Color)GetValue(IconTextColorSelectedProperty); set => SetValue(IconTextColorSelectedProperty, value); }
        public string IconTextFontFamily { get => (string)GetValue(IconTextFontFamilyProperty); set => SetValue(IconTextFontFamilyProperty, value); }
        public double IconTextFontSize { get => (double)GetValue(IconTextFontSizeProperty); set => SetValue(IconTextFontSizeProperty, value); }
        public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }
        public Color BadgeTextColor { get => (Color)GetValue(BadgeTextColorProperty); set => SetValue(BadgeTextColorProperty, value); }
        public Color BadgeBackgroundColor { get => (Color)GetValue(BadgeBackgroundColorProperty); set => SetValue(BadgeBackgroundColorProperty, value); }
        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }
        public Color CurrentTextColor { get => (Color)GetValue(CurrentTextColorProperty); set => SetValue(CurrentTextColorProperty, value); }
        public Color CurrentIconTextColor { get => (Color)GetValue(CurrentIconTextColorProperty); set => SetValue(CurrentIconTextColorProperty, value); }
        public string CurrentIconText { get => (string)GetValue(CurrentIconTextProperty); set => SetValue(CurrentIconTextProperty, value); }
        public ImageSource CurrentIconImage { get => (ImageSource)GetValue(CurrentIconImageProperty); set => SetValue(CurrentIconImageProperty, value); }
        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        void UpdateCurrent()
        {
            CurrentTextColor = IsSelected && !TextColorSelected.IsDefault ? TextColorSelected : TextColor;
            CurrentIconTextColor = IsSelected && !IconTextColorSelected.IsDefault ? IconTextColorSelected : IconTextColor;
        }
    }

    [ContentProperty(nameof(Tabs))]
    public class TabControl : Grid
    {
        static readonly BindableProperty.BindingPropertyChangedDelegate Rebuild = (b, o, n) => ((TabControl)b).Build();
        static readonly ControlTemplate DefaultTemplate = new ControlTemplate(() =>
        {
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(TabItem.Text), source: RelativeBindingSource.TemplatedParent));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TabItem.CurrentTextColor), source: RelativeBindingSource.TemplatedParent));
            return label;
        });

        public static readonly BindableProperty TabItemStyleProperty = Bp.Of<TabControl, Style>(nameof(TabItemStyle), null, Rebuild);
        public static readonly BindableProperty TabItemControlTemplateProperty = Bp.Of<TabControl, ControlTemplate>(nameof(TabItemControlTemplate), null, Rebuild);
        public static readonly BindableProperty TabStripBackgroundColorProperty = Bp.Of<TabControl, Color>(nameof(TabStripBackgroundColor), Color.Default, Rebuild);
        public static readonly BindableProperty TabContentBackgroundColorProperty = Bp.Of<TabControl, Color>(nameof(TabContentBackgroundColor), Color.Default, Rebuild);
        public static readonly BindableProperty AnimateTransitionProperty = Bp.Of<TabControl, bool>(nameof(AnimateTransition), true);
        public static readonly BindableProperty TabStripHeightProperty = Bp.Of<TabControl, double>(nameof(TabStripHeight), -1d, Rebuild);
        public static readonly BindableProperty TabStripPlacementProperty = Bp.Of<TabControl, TabStripPlacement>(nameof(TabStripPlacement), TabStripPlacement.Top, Rebuild);
        public static readonly BindableProperty TabStripStyleProperty = Bp.Of<TabControl, Style>(nameof(TabStripStyle), null, Rebuild);
        public static readonly BindableProperty TabTapCommandProperty = Bp.Of<TabControl, ICommand>(nameof(TabTapCommand));

        readonly Grid strip = new Grid { ColumnSpacing = 0 }, body = new Grid();
        int selected;

        public TabControl()
        {
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition());
            RowDefinitions.Add(new RowDefinition());
            Children.Add(strip);
            Children.Add(body);
            Tabs.CollectionChanged += (s, e) => Build();
            Build();
        }

        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();
        public Style TabItemStyle { get => (Style)GetValue(TabItemStyleProperty); set => SetValue(TabItemStyleProperty, value); }
        public ControlTemplate TabItemControlTemplate { get => (ControlTemplate)GetValue(TabItemControlTemplateProperty); set => SetValue(TabItemControlTemplateProperty, value); }
        public Color TabStripBackgroundColor { get => (Color)GetValue(TabStripBackgroundColorProperty); set => SetValue(TabStripBackgroundColorProperty, value); }
        public Color TabContentBackgroundColor { get => (Color)GetValue(TabContentBackgroundColorProperty); set => SetValue(TabContentBackgroundColorProperty, value); }
        public bool AnimateTransition { get => (bool)GetValue(AnimateTransitionProperty); set => SetValue(AnimateTransitionProperty, value); }
        public double TabStripHeight { get => (double)GetValue(TabStripHeightProperty); set => SetValue(TabStripHeightProperty, value); }
        public TabStripPlacement TabStripPlacement { get => (TabStripPlacement)GetValue(TabStripPlacementProperty); set => SetValue(TabStripPlacementProperty, value); }
        public Style TabStripStyle { get => (Style)GetValue(TabStripStyleProperty); set => SetValue(TabStripStyleProperty, value); }
        public ICommand TabTapCommand { get => (ICommand)GetValue(TabTapCommandProperty); set => SetValue(TabTapCommandProperty, value); }
        public event EventHandler<TabSelectedEventArgs> TabSelected;

        public int SelectedIndex
        {
            get => selected;
            set { selected = value; for (int i = 0; i < Tabs.Count; i++) { Tabs[i].IsSelected = i == value; if (Tabs[i].Content != null) Tabs[i].Content.IsVisible = i == value; } }
        }

        internal void Build()
        {
            bool bottom = TabStripPlacement == TabStripPlacement.Bottom;
            RowDefinitions[0].Height = bottom ? GridLength.Star : GridLength.Auto;
            RowDefinitions[1].Height = bottom ? GridLength.Auto : GridLength.Star;
            SetRow(strip, bottom ? 1 : 0);
            SetRow(body, bottom ? 0 : 1);
            strip.Style = TabStripStyle;
            strip.BackgroundColor = TabStripBackgroundColor;
            strip.HeightRequest = TabStripHeight;
            body.BackgroundColor = TabContentBackgroundColor;
            strip.Children.Clear();
            strip.ColumnDefinitions.Clear();
            body.Children.Clear();
            for (int i = 0; i < Tabs.Count; i++)
            {
                var tab = Tabs[i];
                if (tab.Owner == null)
                {
                    tab.Owner = this;
                    tab.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Tap(tab)) });
                }
                if (TabItemStyle != null) tab.Style = TabItemStyle;
                tab.ControlTemplate = TabItemControlTemplate ?? DefaultTemplate;
                strip.ColumnDefinitions.Add(new ColumnDefinition());
                strip.Children.Add(tab, i, 0);
                if (tab.Content != null) body.Children.Add(tab.Content);
            }
            SelectedIndex = Math.Max(0, Math.Min(selected, Tabs.Count - 1));
        }

        void Tap(TabItem tab)
        {
            var cmd = TabTapCommand;
            if (cmd != null && cmd.CanExecute(tab)) cmd.Execute(tab);
            SelectedIndex = Tabs.IndexOf(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(selected, tab));
        }
    }
}
