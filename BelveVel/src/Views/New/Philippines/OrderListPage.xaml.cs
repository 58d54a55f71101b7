/*
 * Builds the order list page in code: styles, then a platform-chosen header over three tabs whose
 * lists bind OrderAll, OrderInProcess and OrderDone.
 */
using Prism.Navigation;
using BelveVel.Model;
using BelveVel.Webservices;
using BelveVel.ViewModels.New.Philippines;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using UXDivers.Grial;



namespace BelveVel.Views.New.Philippines
{
    public partial class OrderListPage : ContentPage
    {
        private void InitializeComponent()
        {
            var customTabResources = new ResourceDictionary();
            customTabResources.SetAndLoadSource(new Uri("/CustomTabResources.xaml;assembly=BelveVel", UriKind.RelativeOrAbsolute), "CustomTabResources.xaml", typeof(OrderListPage).Assembly, null);

            var segmentedTabResources = new ResourceDictionary();
            segmentedTabResources.SetAndLoadSource(new Uri("/SegmentedTabResources.xaml;assembly=BelveVel", UriKind.RelativeOrAbsolute), "SegmentedTabResources.xaml", typeof(OrderListPage).Assembly, null);

            var resources = new ResourceDictionary();

            var titleBackgroundColor = Color.FromHex("#05000000");
            var lineBackgroundColor = Color.FromHex("#22000000");
            double titleFontSize = 12;
            double titleHeight = 60;
            double titleLineHeight = 1;
            double textHeight = 44;
            double lineHeight = 1;

            resources.Add("PrimaryTextColor", Color.FromHex("#333333"));
            resources.Add("PseudoTableSectionTitleBackgroundColor", titleBackgroundColor);
            resources.Add("PseudoTableSectionLineBackgroundColor", lineBackgroundColor);
            resources.Add("PseudoTableSectionTitleFontSize", titleFontSize);
            resources.Add("PseudoTableSectionTitleHeight", titleHeight);
            resources.Add("PseudoTableSectionTitleLineHeight", titleLineHeight);
            resources.Add("PseudoTableSectionTextHeight", textHeight);
            resources.Add("PseudoTableSectionLineHeight", lineHeight);

            var titleStyle = new Style(typeof(Label));
            titleStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("AccentColor") });
            titleStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.End });
            titleStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = titleFontSize });
            titleStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            titleStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            titleStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.TranslationYProperty, Value = -10d });
            titleStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.HeightRequestProperty, Value = titleHeight });
            resources.Add("PseudoTableSectionTitleStyle", titleStyle);

            var titleIconStyle = new Style(typeof(Label));
            titleIconStyle.BasedOn = (Style)FindResource("FontIcon");
            titleIconStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("AccentColor") });
            titleIconStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.End });
            titleIconStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindResource("BaseFontSize") });
            titleIconStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.TranslationYProperty, Value = -10d });
            resources.Add("PseudoTableSectionTitleIconStyle", titleIconStyle);

            var lineBaseStyle = new Style(typeof(BoxView));
            lineBaseStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.HeightRequestProperty, Value = lineHeight });
            resources.Add("PseudoTableSectionLineBaseStyle", lineBaseStyle);

            var lineStyle = new Style(typeof(BoxView));
            lineStyle.BasedOn = lineBaseStyle;
            lineStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = lineBackgroundColor });
            resources.Add("PseudoTableSectionLineStyle", lineStyle);

            var titleLineStyle = new Style(typeof(BoxView));
            titleLineStyle.BasedOn = lineBaseStyle;
            titleLineStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("AccentColor") });
            titleLineStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.HeightRequestProperty, Value = titleLineHeight });
            titleLineStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End });
            titleLineStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(-10, 0) });
            resources.Add("PseudoTableSectionTitleLineStyle", titleLineStyle);

            var titleBackgroundStyle = new Style(typeof(Grid));
            titleBackgroundStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = titleBackgroundColor });
            titleBackgroundStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(10, 0) });
            resources.Add("PseudoTableSectionTitleBackgroundStyle", titleBackgroundStyle);

            var textStyle = new Style(typeof(Label));
            textStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = FindResource("BaseFontSize") });
            textStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            textStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            textStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            textStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
            textStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("BaseTextColor") });
            textStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.HeightRequestProperty, Value = textHeight });
            resources.Add("PseudoTableSectionTextStyle", textStyle);

            var switchStyle = new Style(typeof(Switch));
            switchStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
            switchStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            resources.Add("PseudoTableSectionSwitchStyle", switchStyle);

            var groupStyle = new Style(typeof(StackLayout));
            groupStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(10, 0) });
            groupStyle.Setters.Add(new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal });
            resources.Add("PseudoTableSectionGroupStyle", groupStyle);

            var dataGridStyle = new Style(typeof(DataGrid));
            dataGridStyle.Setters.Add(new Setter { Property = DataGrid.SelectedBackgroundColorProperty, Value = Color.FromHex("#20BFE1FF") });
            dataGridStyle.Setters.Add(new Setter { Property = DataGrid.HeaderRowBackgroundColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridHeaderRowBackgroundColor") });
            dataGridStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridBackgroundColor") });
            dataGridStyle.Setters.Add(new Setter { Property = DataGrid.GridSeparatorVisibilityProperty, Value = DataGridSeparatorVisibility.None });
            dataGridStyle.Setters.Add(new Setter { Property = DataGrid.HeaderSeparatorVisibilityProperty, Value = DataGridSeparatorVisibility.None });
            resources.Add(dataGridStyle);

            var baseColumn = new Style(typeof(DataGridColumn));
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.IsSortableProperty, Value = true });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.SortIconsFontFamilyProperty, Value = FindResource("IconsFontFamily") });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.DescendingSortIconTextProperty, Value = "\uE93B" });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.AscendingSortIconTextProperty, Value = "\uE93E" });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.ColumnWidthProperty, Value = new GridLength(0.1, GridUnitType.Star) });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridHeaderTextColor") });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextAlignmentProperty, Value = TextAlignment.Center });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderFontSizeProperty, Value = 14d });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderFontFamilyProperty, Value = FindResource("AppBoldFontFamily") });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderPaddingProperty, Value = new Thickness(4, 14) });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.CellTextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridCellTextColor") });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.CellPaddingProperty, Value = new Thickness(14) });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.CellFontSizeProperty, Value = 14d });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.CellTextAlignmentProperty, Value = TextAlignment.Center });
            baseColumn.Setters.Add(new Setter { Property = DataGridColumn.CellVerticalAlignmentProperty, Value = DataGridVerticalAlignment.Center });
            resources.Add("BaseColumn", baseColumn);

            resources.Add("IncompleteConverter", new LessThanConverter { Threshold = 1 });
            resources.Add("CompleteConverter", new GreaterThanOrEqualConverter { Threshold = 1 });

            var idColumn = new Style(typeof(DataGridColumn));
            idColumn.BasedOn = baseColumn;
            idColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Id" });
            idColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextProperty, Value = "Order ID" });
            idColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextAlignmentProperty, Value = TextAlignment.Start });
            idColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderPaddingProperty, Value = new Thickness(14) });
            idColumn.Setters.Add(new Setter { Property = DataGridColumn.ColumnWidthProperty, Value = new GridLength(120) });
            idColumn.Setters.Add(new Setter { Property = DataGridColumn.CellTemplateProperty, Value = new DataTemplate(CreateIdCell) });
            resources.Add("IdColumn", idColumn);

            var progressColumn = new Style(typeof(DataGridColumn));
            progressColumn.BasedOn = baseColumn;
            progressColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Progress" });
            progressColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextProperty, Value = "Progress" });
            progressColumn.Setters.Add(new Setter { Property = DataGridColumn.ColumnWidthProperty, Value = new GridLength(85) });
            progressColumn.Setters.Add(new Setter { Property = DataGridColumn.CellTemplateProperty, Value = new DataTemplate(CreateProgressCell) });
            resources.Add("ProgressColumn", progressColumn);

            var timeColumn = new Style(typeof(DataGridColumn));
            timeColumn.BasedOn = baseColumn;
            timeColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Closed" });
            timeColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextProperty, Value = "Time" });
            timeColumn.Setters.Add(new Setter { Property = DataGridColumn.ColumnWidthProperty, Value = new GridLength(80) });
            timeColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Time" });
            timeColumn.Setters.Add(new Setter { Property = DataGridColumn.CellTextAlignmentProperty, Value = TextAlignment.Center });
            resources.Add("TimeColumn", timeColumn);

            var weightColumn = new Style(typeof(DataGridColumn));
            weightColumn.BasedOn = baseColumn;
            weightColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Score" });
            weightColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextProperty, Value = "Weight" });
            weightColumn.Setters.Add(new Setter { Property = DataGridColumn.ColumnWidthProperty, Value = new GridLength(70) });
            weightColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Weight" });
            weightColumn.Setters.Add(new Setter { Property = DataGridColumn.StringFormatProperty, Value = "{0} lb" });
            weightColumn.Setters.Add(new Setter { Property = DataGridColumn.CellTextAlignmentProperty, Value = TextAlignment.Start });
            resources.Add("WeightColumn", weightColumn);

            var priceColumn = new Style(typeof(DataGridColumn));
            priceColumn.BasedOn = baseColumn;
            priceColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Score" });
            priceColumn.Setters.Add(new Setter { Property = DataGridColumn.HeaderTextProperty, Value = "Price" });
            priceColumn.Setters.Add(new Setter { Property = DataGridColumn.ColumnWidthProperty, Value = new GridLength(90) });
            priceColumn.Setters.Add(new Setter { Property = DataGridColumn.BindingPathProperty, Value = "Price" });
            priceColumn.Setters.Add(new Setter { Property = DataGridColumn.StringFormatProperty, Value = "${0:0.00}" });
            priceColumn.Setters.Add(new Setter { Property = DataGridColumn.CellTextAlignmentProperty, Value = TextAlignment.Start });
            resources.Add("PriceColumn", priceColumn);

            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Resources.Add(customTabResources);
            Resources.Add(segmentedTabResources);
            Resources.Add(resources);

            var headerColor = Color.FromHex("#C66E00");

            var backButton = new Button
            {
                Text = "Back",
                FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Button)),
                TextColor = Color.White,
                BackgroundColor = headerColor,
                WidthRequest = 80,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            backButton.SetBinding(Button.CommandProperty, "BackCommand");

            var iosHeader = new StackLayout
            {
                BackgroundColor = headerColor,
                Orientation = StackOrientation.Horizontal
            };
            iosHeader.Children.Add(backButton);

            var androidHeader = new StackLayout();

            var navigationBar = new GrialNavigationBar();
            navigationBar.SetValue(GrialNavigationBar.UseNavigationPageBarBackgroundColorProperty, true);
            navigationBar.SetValue(GrialNavigationBar.UseNavigationPageBarBackgroundGradientProperty, true);

            var background = new BoxView { Margin = new Thickness(0, 80, 0, 0) };
            background.SetDynamicResource(Xamarin.Forms.VisualElement.BackgroundColorProperty, "BasePageColor");

            var tabControl = new TabControl();
            tabControl.Style = (Style)FindResource("SegmentedTabStyle");

            MyListView1 = new Xamarin.Forms.ListView
            {
                RowHeight = 440,
                Margin = new Thickness(10, 20),
                ItemTemplate = new DataTemplate(CreateAllOrderCell)
            };
            MyListView1.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, "OrderAll");
            var allGrid = new Grid();
            allGrid.Children.Add(MyListView1);
            var allTab = new TabItem();
            allTab.SetValue(TabItem.TextProperty, "All");
            allTab.SetValue(TabItem.ContentProperty, allGrid);
            tabControl.Tabs.Add(allTab);

            MyListView2 = new Xamarin.Forms.ListView
            {
                RowHeight = 440,
                Margin = new Thickness(10, 20),
                ItemTemplate = new DataTemplate(CreateInProcessOrderCell)
            };
            MyListView2.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, "OrderInProcess");
            var inProcessGrid = new Grid();
            inProcessGrid.Children.Add(MyListView2);
            var inProcessTab = new TabItem();
            inProcessTab.SetValue(TabItem.TextProperty, "InProcess");
            inProcessTab.SetValue(TabItem.ContentProperty, inProcessGrid);
            tabControl.Tabs.Add(inProcessTab);

            MyListView3 = new Xamarin.Forms.ListView
            {
                RowHeight = 440,
                Margin = new Thickness(10, 20),
                ItemTemplate = new DataTemplate(CreateDoneOrderCell)
            };
            MyListView3.SetBinding(Xamarin.Forms.ListView.ItemsSourceProperty, "OrderDone");
            var doneGrid = new Grid();
            doneGrid.Children.Add(MyListView3);
            var doneTab = new TabItem();
            doneTab.SetValue(TabItem.TextProperty, "Done");
            doneTab.SetValue(TabItem.ContentProperty, doneGrid);
            tabControl.Tabs.Add(doneTab);

            var body = new Grid();
            body.Children.Add(navigationBar);
            body.Children.Add(background);
            body.Children.Add(tabControl);

            var root = new StackLayout();
            root.Children.Add(Device.RuntimePlatform == Device.iOS ? (View)iosHeader : androidHeader);
            root.Children.Add(body);

            Content = root;
        }

        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            // Page resources are checked first, then application resources; lookups made before
            // the page dictionaries are added resolve here.
            return Xamarin.Forms.Application.Current.Resources[key];
        }
    }



}
