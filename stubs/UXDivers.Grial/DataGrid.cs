// Stand-in for UXDivers.Grial's DataGrid: a header row and one row per item, columns styled and sortable.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public enum DataGridSeparatorVisibility { None, Horizontal, Vertical, Both }

    public enum DataGridVerticalAlignment { Start, Center, End }

    [ContentProperty(nameof(Columns))]
    public class DataGrid : Grid
    {
        static readonly BindableProperty.BindingPropertyChangedDelegate Rebuild = (b, o, n) => ((DataGrid)b).Build();
        public static readonly BindableProperty ItemsSourceProperty = Bp.Of<DataGrid, IEnumerable>(nameof(ItemsSource), null, (b, o, n) =>
        {
            var g = (DataGrid)b;
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= g.Changed;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += g.Changed;
            g.Build();
        });
        public static readonly BindableProperty GridSeparatorColorProperty = Bp.Of<DataGrid, Color>(nameof(GridSeparatorColor), Color.Default);
        public static readonly BindableProperty GridSeparatorVisibilityProperty = Bp.Of<DataGrid, DataGridSeparatorVisibility>(nameof(GridSeparatorVisibility), DataGridSeparatorVisibility.None, Rebuild);
        public static readonly BindableProperty HeaderSeparatorVisibilityProperty = Bp.Of<DataGrid, DataGridSeparatorVisibility>(nameof(HeaderSeparatorVisibility), DataGridSeparatorVisibility.None);
        public static readonly BindableProperty SelectedBackgroundColorProperty = Bp.Of<DataGrid, Color>(nameof(SelectedBackgroundColor), Color.Default);
        public static readonly BindableProperty HeaderRowBackgroundColorProperty = Bp.Of<DataGrid, Color>(nameof(HeaderRowBackgroundColor), Color.Default, Rebuild);

        DataGridColumn sortColumn;
        bool descending;

        public DataGrid()
        {
            Columns.CollectionChanged += (s, e) => Build();
        }

        public ObservableCollection<DataGridColumn> Columns { get; } = new ObservableCollection<DataGridColumn>();
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public Color GridSeparatorColor { get => (Color)GetValue(GridSeparatorColorProperty); set => SetValue(GridSeparatorColorProperty, value); }
        public DataGridSeparatorVisibility GridSeparatorVisibility { get => (DataGridSeparatorVisibility)GetValue(GridSeparatorVisibilityProperty); set => SetValue(GridSeparatorVisibilityProperty, value); }
        public DataGridSeparatorVisibility HeaderSeparatorVisibility { get => (DataGridSeparatorVisibility)GetValue(HeaderSeparatorVisibilityProperty); set => SetValue(HeaderSeparatorVisibilityProperty, value); }
        public Color SelectedBackgroundColor { get => (Color)GetValue(SelectedBackgroundColorProperty); set => SetValue(SelectedBackgroundColorProperty, value); }
        public Color HeaderRowBackgroundColor { get => (Color)GetValue(HeaderRowBackgroundColorProperty); set => SetValue(HeaderRowBackgroundColorProperty, value); }

        void Changed(object sender, NotifyCollectionChangedEventArgs e) => Build();

        void Build()
        {
            Children.Clear();
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            var sep = GridSeparatorVisibility;
            RowSpacing = sep == DataGridSeparatorVisibility.Horizontal || sep == DataGridSeparatorVisibility.Both ? 1 : 0;
            ColumnSpacing = sep == DataGridSeparatorVisibility.Vertical || sep == DataGridSeparatorVisibility.Both ? 1 : 0;
            var items = ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
            if (sortColumn != null)
                items = descending ? items.OrderByDescending(sortColumn.ValueOf, Comparer<object>.Default) : items.OrderBy(sortColumn.ValueOf, Comparer<object>.Default);
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            if (Columns.Count > 0) Children.Add(new BoxView { Color = HeaderRowBackgroundColor }, 0, Columns.Count, 0, 1);
            for (int c = 0; c < Columns.Count; c++)
            {
                var col = Columns[c];
                col.Parent = this;
                ColumnDefinitions.Add(new ColumnDefinition { Width = col.ColumnWidth });
                var header = new Label { Text = col.HeaderText, TextColor = col.HeaderTextColor, FontSize = col.HeaderFontSize, FontFamily = col.HeaderFontFamily, Padding = col.HeaderPadding, HorizontalTextAlignment = col.HeaderTextAlignment };
                if (col.IsSortable) header.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Sort(col)) });
                Children.Add(header, c, 0);
            }
            int r = 1;
            foreach (var item in items.ToList())
            {
                RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                for (int c = 0; c < Columns.Count; c++) Children.Add(Columns[c].CreateCell(item), c, r);
                r++;
            }
        }

        void Sort(DataGridColumn col)
        {
            descending = sortColumn == col && !descending;
            sortColumn = col;
            Build();
        }
    }

    // A View only so that Style, BasedOn and DynamicResource setters apply to it; it is never laid out.
    public class DataGridColumn : View
    {
        public static readonly BindableProperty IsSortableProperty = Bp.Of<DataGridColumn, bool>(nameof(IsSortable));
        public static readonly BindableProperty SortIconsFontFamilyProperty = Bp.Of<DataGridColumn, string>(nameof(SortIconsFontFamily));
        public static readonly BindableProperty DescendingSortIconTextProperty = Bp.Of<DataGridColumn, string>(nameof(DescendingSortIconText));
        public static readonly BindableProperty AscendingSortIconTextProperty = Bp.Of<DataGridColumn, string>(nameof(AscendingSortIconText));
        public static readonly BindableProperty ColumnWidthProperty = Bp.Of<DataGridColumn, GridLength>(nameof(ColumnWidth), GridLength.Star);
        public static readonly BindableProperty HeaderTextProperty = Bp.Of<DataGridColumn, string>(nameof(HeaderText));
        public static readonly BindableProperty HeaderTextColorProperty = Bp.Of<DataGridColumn, Color>(nameof(HeaderTextColor), Color.Default);
        public static readonly BindableProperty HeaderTextAlignmentProperty = Bp.Of<DataGridColumn, TextAlignment>(nameof(HeaderTextAlignment));
        public static readonly BindableProperty HeaderFontSizeProperty = Bp.Of<DataGridColumn, double>(nameof(HeaderFontSize), 14d);
        public static readonly BindableProperty HeaderFontFamilyProperty = Bp.Of<DataGridColumn, string>(nameof(HeaderFontFamily));
        public static readonly BindableProperty HeaderPaddingProperty = Bp.Of<DataGridColumn, Thickness>(nameof(HeaderPadding));
        public static readonly BindableProperty CellTextColorProperty = Bp.Of<DataGridColumn, Color>(nameof(CellTextColor), Color.Default);
        public static readonly BindableProperty CellPaddingProperty = Bp.Of<DataGridColumn, Thickness>(nameof(CellPadding));
        public static readonly BindableProperty CellFontSizeProperty = Bp.Of<DataGridColumn, double>(nameof(CellFontSize), 14d);
        public static readonly BindableProperty CellTextAlignmentProperty = Bp.Of<DataGridColumn, TextAlignment>(nameof(CellTextAlignment));
        public static readonly BindableProperty CellVerticalAlignmentProperty = Bp.Of<DataGridColumn, DataGridVerticalAlignment>(nameof(CellVerticalAlignment));
        public static readonly BindableProperty BindingPathProperty = Bp.Of<DataGridColumn, string>(nameof(BindingPath));
        public static readonly BindableProperty CellTemplateProperty = Bp.Of<DataGridColumn, DataTemplate>(nameof(CellTemplate));
        public static readonly BindableProperty StringFormatProperty = Bp.Of<DataGridColumn, string>(nameof(StringFormat));

        public bool IsSortable { get => (bool)GetValue(IsSortableProperty); set => SetValue(IsSortableProperty, value); }
        public string SortIconsFontFamily { get => (string)GetValue(SortIconsFontFamilyProperty); set => SetValue(SortIconsFontFamilyProperty, value); }
        public string DescendingSortIconText { get => (string)GetValue(DescendingSortIconTextProperty); set => SetValue(DescendingSortIconTextProperty, value); }
        public string AscendingSortIconText { get => (string)GetValue(AscendingSortIconTextProperty); set => SetValue(AscendingSortIconTextProperty, value); }
        public GridLength ColumnWidth { get => (GridLength)GetValue(ColumnWidthProperty); set => SetValue(ColumnWidthProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public Color HeaderTextColor { get => (Color)GetValue(HeaderTextColorProperty); set => SetValue(HeaderTextColorProperty, value); }
        public TextAlignment HeaderTextAlignment { get => (TextAlignment)GetValue(HeaderTextAlignmentProperty); set => SetValue(HeaderTextAlignmentProperty, value); }
        public double HeaderFontSize { get => (double)GetValue(HeaderFontSizeProperty); set => SetValue(HeaderFontSizeProperty, value); }
        public string HeaderFontFamily { get => (string)GetValue(HeaderFontFamilyProperty); set => SetValue(HeaderFontFamilyProperty, value); }
        public Thickness HeaderPadding { get => (Thickness)GetValue(HeaderPaddingProperty); set => SetValue(HeaderPaddingProperty, value); }
        public Color CellTextColor { get => (Color)GetValue(CellTextColorProperty); set => SetValue(CellTextColorProperty, value); }
        public Thickness CellPadding { get => (Thickness)GetValue(CellPaddingProperty); set => SetValue(CellPaddingProperty, value); }
        public double CellFontSize { get => (double)GetValue(CellFontSizeProperty); set => SetValue(CellFontSizeProperty, value); }
        public TextAlignment CellTextAlignment { get => (TextAlignment)GetValue(CellTextAlignmentProperty); set => SetValue(CellTextAlignmentProperty, value); }
        public DataGridVerticalAlignment CellVerticalAlignment { get => (DataGridVerticalAlignment)GetValue(CellVerticalAlignmentProperty); set => SetValue(CellVerticalAlignmentProperty, value); }
        public string BindingPath { get => (string)GetValue(BindingPathProperty); set => SetValue(BindingPathProperty, value); }
        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
        public string StringFormat { get => (string)GetValue(StringFormatProperty); set => SetValue(StringFormatProperty, value); }

        internal object ValueOf(object item) => string.IsNullOrEmpty(BindingPath) ? item : item?.GetType().GetProperty(BindingPath)?.GetValue(item);

        // A template's labels that show nothing of their own get the column's value and cell look.
        internal View CreateCell(object item)
        {
            var content = CellTemplate?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new Label();
            view.BindingContext = item;
            foreach (var label in Labels(view))
            {
                if (label.IsSet(Label.TextProperty)) continue;
                label.SetBinding(Label.TextProperty, new Binding(string.IsNullOrEmpty(BindingPath) ? "." : BindingPath, stringFormat: StringFormat));
                if (!label.IsSet(Label.TextColorProperty)) label.TextColor = CellTextColor;
                if (!label.IsSet(Label.FontSizeProperty)) label.FontSize = CellFontSize;
                if (!label.IsSet(Label.PaddingProperty)) label.Padding = CellPadding;
                label.HorizontalTextAlignment = CellTextAlignment;
                label.VerticalTextAlignment = (TextAlignment)(int)CellVerticalAlignment;
            }
            return view;
        }

        static IEnumerable<Label> Labels(Element e)
        {
            if (e is Label l) yield return l;
            foreach (var c in ((IElementController)e).LogicalChildren)
                foreach (var x in Labels(c)) yield return x;
        }
    }

    public class DataGridCellView : ContentView
    {
        public static readonly BindableProperty LayoutTemplateProperty = Bp.Of<DataGridCellView, DataTemplate>(nameof(LayoutTemplate), null,
            (b, o, n) => ((DataGridCellView)b).Content = (n as DataTemplate)?.CreateContent() as View);
        public string ComponentId { get; set; }
        public DataTemplate LayoutTemplate { get => (DataTemplate)GetValue(LayoutTemplateProperty); set => SetValue(LayoutTemplateProperty, value); }
    }

    public class DataGridRowLayout : StackLayout { }
}
