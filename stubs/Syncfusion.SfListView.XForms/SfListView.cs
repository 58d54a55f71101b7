// Stand-in for Syncfusion.ListView.XForms: SfListView as a scrolling list (or grid) of views made from ItemTemplate.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { None, Height, DynamicHeight }

    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    public abstract class LayoutBase { }

    public class SfListView : ScrollView
    {
        static readonly BindableProperty.BindingPropertyChangedDelegate Rebuild = (b, o, n) => ((SfListView)b).Build();
        static BindableProperty P<T>(string name, T def = default, BindableProperty.BindingPropertyChangedDelegate changed = null) => BindableProperty.Create(name, typeof(T), typeof(SfListView), def, propertyChanged: changed);
        public static readonly BindableProperty ItemsSourceProperty = P<IEnumerable>(nameof(ItemsSource), null, (b, o, n) =>
        {
            var l = (SfListView)b;
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= l.Changed;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += l.Changed;
            l.Build();
        });
        public static readonly BindableProperty ItemTemplateProperty = P<DataTemplate>(nameof(ItemTemplate), null, Rebuild);
        /// <summary>
        /// Not read by Build, so no groups or group headers are shown; the library groups items and
        /// draws this template above each group.
        /// </summary>
        public static readonly BindableProperty GroupHeaderTemplateProperty = P<DataTemplate>(nameof(GroupHeaderTemplate));
        public static readonly BindableProperty LayoutManagerProperty = P<LayoutBase>(nameof(LayoutManager), null, Rebuild);
        public static readonly BindableProperty ItemSpacingProperty = P<Thickness>(nameof(ItemSpacing), default, Rebuild);
        public static readonly BindableProperty AutoFitModeProperty = P(nameof(AutoFitMode), AutoFitMode.None);
        /// <summary>
        /// SelectionMode and SelectionBackgroundColor are only stored: items here take no taps, so
        /// nothing is ever selected, while the library selects and highlights a tapped item.
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty = P(nameof(SelectionMode), SelectionMode.Single);
        public static readonly BindableProperty SelectionBackgroundColorProperty = P(nameof(SelectionBackgroundColor), Color.Default);
        public static readonly BindableProperty AllowGroupExpandCollapseProperty = P<bool>(nameof(AllowGroupExpandCollapse));
        /// <summary>
        /// Stored but never executed here, unlike the library, which runs it when its load-more
        /// option asks for more items.
        /// </summary>
        public static readonly BindableProperty LoadMoreCommandProperty = P<ICommand>(nameof(LoadMoreCommand));

        readonly Grid grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };

        public SfListView() => Content = grid;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
        public LayoutBase LayoutManager { get => (LayoutBase)GetValue(LayoutManagerProperty); set => SetValue(LayoutManagerProperty, value); }
        public Thickness ItemSpacing { get => (Thickness)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public Color SelectionBackgroundColor { get => (Color)GetValue(SelectionBackgroundColorProperty); set => SetValue(SelectionBackgroundColorProperty, value); }
        public bool AllowGroupExpandCollapse { get => (bool)GetValue(AllowGroupExpandCollapseProperty); set => SetValue(AllowGroupExpandCollapseProperty, value); }
        public ICommand LoadMoreCommand { get => (ICommand)GetValue(LoadMoreCommandProperty); set => SetValue(LoadMoreCommandProperty, value); }

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => Build();

        void Build()
        {
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            int span = Math.Max(1, (LayoutManager as GridLayout)?.SpanCount ?? 1), i = 0;
            for (int c = 0; c < span; c++) grid.ColumnDefinitions.Add(new ColumnDefinition());
            if (ItemsSource == null) return;
            foreach (var item in ItemsSource)
            {
                var t = ItemTemplate is DataTemplateSelector s ? s.SelectTemplate(item, this) : ItemTemplate;
                var content = t?.CreateContent();
                var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
                view.BindingContext = item;
                view.Margin = ItemSpacing;
                grid.Children.Add(view, i % span, i / span);
                i++;
            }
        }
    }
}

namespace Syncfusion.ListView.XForms.Control.Helpers
{
    public class GridLayout : LayoutBase
    {
        public int SpanCount { get; set; } = 1;
    }
}
