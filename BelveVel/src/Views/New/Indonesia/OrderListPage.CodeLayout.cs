/*
 * Builds the order list page in code: resource dictionaries and styles first, then a tab control
 * with three lists bound to OrderAll, OrderInProcess and OrderDone, under a back-button header
 * shown on iOS only.
 */
using Prism.Services;
using BelveVel.LocationHelpers;
using BelveVel.Models;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Grial = UXDivers.Grial;

namespace BelveVel.Views.New.Indonesia
{
	[XamlFilePath("Views/New/Indonesia/OrderListPage.xaml")]
	public partial class OrderListPage : ContentPage
	{
		private ListView MyListView1;

		private ListView MyListView2;

		private ListView MyListView3;

		public OrderListPage()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			var customTabResources = new ResourceDictionary();
			customTabResources.SetAndLoadSource(
				new Uri("/CustomTabResources.xaml;assembly=BelveVel", UriKind.RelativeOrAbsolute),
				"CustomTabResources.xaml",
				typeof(OrderListPage).Assembly,
				null);

			var segmentedTabResources = new ResourceDictionary();
			segmentedTabResources.SetAndLoadSource(
				new Uri("/SegmentedTabResources.xaml;assembly=BelveVel", UriKind.RelativeOrAbsolute),
				"SegmentedTabResources.xaml",
				typeof(OrderListPage).Assembly,
				null);

			var pageResources = new ResourceDictionary();

			var primaryTextColor = Color.FromHex("#333333");
			var titleBackgroundColor = Color.FromHex("#05000000");
			var lineBackgroundColor = Color.FromHex("#22000000");
			double titleFontSize = 12d;
			double titleHeight = 60d;
			double titleLineHeight = 1d;
			double textHeight = 44d;
			double lineHeight = 1d;

			pageResources.Add("PrimaryTextColor", primaryTextColor);
			pageResources.Add("PseudoTableSectionTitleBackgroundColor", titleBackgroundColor);
			pageResources.Add("PseudoTableSectionLineBackgroundColor", lineBackgroundColor);
			pageResources.Add("PseudoTableSectionTitleFontSize", titleFontSize);
			pageResources.Add("PseudoTableSectionTitleHeight", titleHeight);
			pageResources.Add("PseudoTableSectionTitleLineHeight", titleLineHeight);
			pageResources.Add("PseudoTableSectionTextHeight", textHeight);
			pageResources.Add("PseudoTableSectionLineHeight", lineHeight);

			var titleStyle = new Style(typeof(Label))
			{
				Setters =
				{
					new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("AccentColor") },
					new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.End },
					new Setter { Property = Label.FontSizeProperty, Value = titleFontSize },
					new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
					new Setter { Property = VisualElement.TranslationYProperty, Value = -10d },
					new Setter { Property = VisualElement.HeightRequestProperty, Value = titleHeight }
				}
			};
			pageResources.Add("PseudoTableSectionTitleStyle", titleStyle);

			var titleIconStyle = new Style(typeof(Label))
			{
				BasedOn = (Style)FindStaticResource("FontIcon"),
				Setters =
				{
					new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("AccentColor") },
					new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.End },
					new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("BaseFontSize") },
					new Setter { Property = VisualElement.TranslationYProperty, Value = -10d }
				}
			};
			pageResources.Add("PseudoTableSectionTitleIconStyle", titleIconStyle);

			var lineBaseStyle = new Style(typeof(BoxView))
			{
				Setters =
				{
					new Setter { Property = VisualElement.HeightRequestProperty, Value = lineHeight }
				}
			};
			pageResources.Add("PseudoTableSectionLineBaseStyle", lineBaseStyle);

			var lineStyle = new Style(typeof(BoxView))
			{
				BasedOn = lineBaseStyle,
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = lineBackgroundColor }
				}
			};
			pageResources.Add("PseudoTableSectionLineStyle", lineStyle);

			var titleLineStyle = new Style(typeof(BoxView))
			{
				BasedOn = lineBaseStyle,
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("AccentColor") },
					new Setter { Property = VisualElement.HeightRequestProperty, Value = titleLineHeight },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.End },
					new Setter { Property = View.MarginProperty, Value = new Thickness(-10, 0) }
				}
			};
			pageResources.Add("PseudoTableSectionTitleLineStyle", titleLineStyle);

			var titleBackgroundStyle = new Style(typeof(Grid))
			{
				Setters =
				{
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = titleBackgroundColor },
					new Setter { Property = Layout.PaddingProperty, Value = new Thickness(10, 0) }
				}
			};
			pageResources.Add("PseudoTableSectionTitleBackgroundStyle", titleBackgroundStyle);

			var textStyle = new Style(typeof(Label))
			{
				Setters =
				{
					new Setter { Property = Label.FontSizeProperty, Value = FindStaticResource("BaseFontSize") },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand },
					new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center },
					new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
					new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("BaseTextColor") },
					new Setter { Property = VisualElement.HeightRequestProperty, Value = textHeight }
				}
			};
			pageResources.Add("PseudoTableSectionTextStyle", textStyle);

			var switchStyle = new Style(typeof(Switch))
			{
				Setters =
				{
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
				}
			};
			pageResources.Add("PseudoTableSectionSwitchStyle", switchStyle);

			var groupStyle = new Style(typeof(StackLayout))
			{
				Setters =
				{
					new Setter { Property = Layout.PaddingProperty, Value = new Thickness(10, 0) },
					new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal }
				}
			};
			pageResources.Add("PseudoTableSectionGroupStyle", groupStyle);

			var dataGridStyle = new Style(typeof(Grial.DataGrid))
			{
				Setters =
				{
					new Setter { Property = Grial.DataGrid.SelectedBackgroundColorProperty, Value = Color.FromHex("#20BFE1FF") },
					new Setter { Property = Grial.DataGrid.HeaderRowBackgroundColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridHeaderRowBackgroundColor") },
					new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridBackgroundColor") },
					new Setter { Property = Grial.DataGrid.GridSeparatorVisibilityProperty, Value = Grial.DataGridSeparatorVisibility.None },
					new Setter { Property = Grial.DataGrid.HeaderSeparatorVisibilityProperty, Value = Grial.DataGridSeparatorVisibility.None }
				}
			};
			pageResources.Add(dataGridStyle);

			var baseColumn = new Style(typeof(Grial.DataGridColumn))
			{
				Setters =
				{
					new Setter { Property = Grial.DataGridColumn.IsSortableProperty, Value = true },
					new Setter { Property = Grial.DataGridColumn.SortIconsFontFamilyProperty, Value = FindStaticResource("IconsFontFamily") },
					new Setter { Property = Grial.DataGridColumn.DescendingSortIconTextProperty, Value = "\uE93B" },
					new Setter { Property = Grial.DataGridColumn.AscendingSortIconTextProperty, Value = "\uE93E" },
					new Setter { Property = Grial.DataGridColumn.ColumnWidthProperty, Value = new GridLength(0.1, GridUnitType.Star) },
					new Setter { Property = Grial.DataGridColumn.HeaderTextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridHeaderTextColor") },
					new Setter { Property = Grial.DataGridColumn.HeaderTextAlignmentProperty, Value = TextAlignment.Center },
					new Setter { Property = Grial.DataGridColumn.HeaderFontSizeProperty, Value = 14d },
					new Setter { Property = Grial.DataGridColumn.HeaderFontFamilyProperty, Value = FindStaticResource("AppBoldFontFamily") },
					new Setter { Property = Grial.DataGridColumn.HeaderPaddingProperty, Value = new Thickness(4, 14) },
					new Setter { Property = Grial.DataGridColumn.CellTextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("DataGridCellTextColor") },
					new Setter { Property = Grial.DataGridColumn.CellPaddingProperty, Value = new Thickness(14) },
					new Setter { Property = Grial.DataGridColumn.CellFontSizeProperty, Value = 14d },
					new Setter { Property = Grial.DataGridColumn.CellTextAlignmentProperty, Value = (TextAlignment?)TextAlignment.Center },
					new Setter { Property = Grial.DataGridColumn.CellVerticalAlignmentProperty, Value = Grial.DataGridVerticalAlignment.Center }
				}
			};
			pageResources.Add("BaseColumn", baseColumn);

			pageResources.Add("IncompleteConverter", new Grial.LessThanConverter { Threshold = 1d });
			pageResources.Add("CompleteConverter", new Grial.GreaterThanOrEqualConverter { Threshold = 1d });

			var idColumn = new Style(typeof(Grial.DataGridColumn))
			{
				BasedOn = baseColumn,
				Setters =
				{
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Id" },
					new Setter { Property = Grial.DataGridColumn.HeaderTextProperty, Value = "Order ID" },
					new Setter { Property = Grial.DataGridColumn.HeaderTextAlignmentProperty, Value = TextAlignment.Start },
					new Setter { Property = Grial.DataGridColumn.HeaderPaddingProperty, Value = new Thickness(14) },
					new Setter { Property = Grial.DataGridColumn.ColumnWidthProperty, Value = new GridLength(120) },
					new Setter { Property = Grial.DataGridColumn.CellTemplateProperty, Value = new DataTemplate(LoadIdCellTemplate) }
				}
			};
			pageResources.Add("IdColumn", idColumn);

			var progressColumn = new Style(typeof(Grial.DataGridColumn))
			{
				BasedOn = baseColumn,
				Setters =
				{
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Progress" },
					new Setter { Property = Grial.DataGridColumn.HeaderTextProperty, Value = "Progress" },
					new Setter { Property = Grial.DataGridColumn.ColumnWidthProperty, Value = new GridLength(85) },
					new Setter { Property = Grial.DataGridColumn.CellTemplateProperty, Value = new DataTemplate(LoadProgressCellTemplate) }
				}
			};
			pageResources.Add("ProgressColumn", progressColumn);

			var timeColumn = new Style(typeof(Grial.DataGridColumn))
			{
				BasedOn = baseColumn,
				Setters =
				{
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Closed" },
					new Setter { Property = Grial.DataGridColumn.HeaderTextProperty, Value = "Time" },
					new Setter { Property = Grial.DataGridColumn.ColumnWidthProperty, Value = new GridLength(80) },
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Time" },
					new Setter { Property = Grial.DataGridColumn.CellTextAlignmentProperty, Value = (TextAlignment?)TextAlignment.Center }
				}
			};
			pageResources.Add("TimeColumn", timeColumn);

			var weightColumn = new Style(typeof(Grial.DataGridColumn))
			{
				BasedOn = baseColumn,
				Setters =
				{
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Score" },
					new Setter { Property = Grial.DataGridColumn.HeaderTextProperty, Value = "Weight" },
					new Setter { Property = Grial.DataGridColumn.ColumnWidthProperty, Value = new GridLength(70) },
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Weight" },
					new Setter { Property = Grial.DataGridColumn.StringFormatProperty, Value = "{0} lb" },
					new Setter { Property = Grial.DataGridColumn.CellTextAlignmentProperty, Value = (TextAlignment?)TextAlignment.Start }
				}
			};
			pageResources.Add("WeightColumn", weightColumn);

			var priceColumn = new Style(typeof(Grial.DataGridColumn))
			{
				BasedOn = baseColumn,
				Setters =
				{
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Score" },
					new Setter { Property = Grial.DataGridColumn.HeaderTextProperty, Value = "Price" },
					new Setter { Property = Grial.DataGridColumn.ColumnWidthProperty, Value = new GridLength(90) },
					new Setter { Property = Grial.DataGridColumn.BindingPathProperty, Value = "Price" },
					new Setter { Property = Grial.DataGridColumn.StringFormatProperty, Value = "${0:0.00}" },
					new Setter { Property = Grial.DataGridColumn.CellTextAlignmentProperty, Value = (TextAlignment?)TextAlignment.Start }
				}
			};
			pageResources.Add("PriceColumn", priceColumn);

			SetBinding(TitleProperty, "Title");
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			Resources.Add(customTabResources);
			Resources.Add(segmentedTabResources);
			Resources.Add(pageResources);

			var backButton = new Button
			{
				Text = "kembali",
				FontSize = Device.GetNamedSize(NamedSize.Header, typeof(Button)),
				TextColor = Color.White,
				BackgroundColor = Color.FromHex("#C66E00"),
				WidthRequest = 80,
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			backButton.SetBinding(Button.CommandProperty, "BackCommand");

			var iosHeader = new StackLayout
			{
				BackgroundColor = Color.FromHex("#C66E00"),
				Orientation = StackOrientation.Horizontal,
				Children = { backButton }
			};
			var androidHeader = new StackLayout();

			var header = new OnPlatform<View>
			{
				Platforms =
				{
					new On { Platform = new List<string> { Device.iOS }, Value = iosHeader },
					new On { Platform = new List<string> { Device.Android }, Value = androidHeader }
				}
			};

			var navigationBar = new Grial.GrialNavigationBar();
			navigationBar.SetValue(Grial.GrialNavigationBar.UseNavigationPageBarBackgroundColorProperty, true);
			navigationBar.SetValue(Grial.GrialNavigationBar.UseNavigationPageBarBackgroundGradientProperty, true);

			var pageBackground = new BoxView { Margin = new Thickness(0, 80, 0, 0) };
			pageBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "BasePageColor");

			var tabControl = new Grial.TabControl { Style = (Style)FindStaticResource("SegmentedTabStyle") };

			MyListView1 = new ListView
			{
				RowHeight = 420,
				Margin = new Thickness(10, 20),
				ItemTemplate = new DataTemplate(LoadOrderAllItemTemplate)
			};
			MyListView1.SetBinding(ListView.ItemsSourceProperty, "OrderAll");
			var allTab = new Grial.TabItem();
			allTab.SetValue(Grial.TabItem.TextProperty, "All");
			allTab.SetValue(Grial.TabItem.ContentProperty, new Grid { Children = { MyListView1 } });
			tabControl.Tabs.Add(allTab);

			MyListView2 = new ListView
			{
				RowHeight = 420,
				Margin = new Thickness(10, 20),
				ItemTemplate = new DataTemplate(LoadOrderInProcessItemTemplate)
			};
			MyListView2.SetBinding(ListView.ItemsSourceProperty, "OrderInProcess");
			var inProcessTab = new Grial.TabItem();
			inProcessTab.SetValue(Grial.TabItem.TextProperty, "InProcess");
			inProcessTab.SetValue(Grial.TabItem.ContentProperty, new Grid { Children = { MyListView2 } });
			tabControl.Tabs.Add(inProcessTab);

			MyListView3 = new ListView
			{
				RowHeight = 420,
				Margin = new Thickness(10, 20),
				ItemTemplate = new DataTemplate(LoadOrderDoneItemTemplate)
			};
			MyListView3.SetBinding(ListView.ItemsSourceProperty, "OrderDone");
			var doneTab = new Grial.TabItem();
			doneTab.SetValue(Grial.TabItem.TextProperty, "Done");
			doneTab.SetValue(Grial.TabItem.ContentProperty, new Grid { Children = { MyListView3 } });
			tabControl.Tabs.Add(doneTab);

			var contentGrid = new Grid
			{
				Children = { navigationBar, pageBackground, tabControl }
			};

			Content = new StackLayout
			{
				Children = { (View)header, contentGrid }
			};
		}

		/// <summary>
		/// Searches page Resources, then application Resources, and returns null if neither has the
		/// key. The page dictionaries are merged only after the styles are built, so lookups made
		/// during that step cannot see them.
		/// </summary>
		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}
	}
}
