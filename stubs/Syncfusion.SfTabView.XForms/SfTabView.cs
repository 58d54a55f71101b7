// Stand-in for Syncfusion.XForms.TabView: a row of header buttons over the selected item's content.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.TabView
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }

    public class SfTabItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(SfTabItem), null);
        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
    }

    [ContentProperty(nameof(Items))]
    public class SfTabView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfTabView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfTabView)b).Select(true));
        public static readonly BindableProperty VisibleHeaderCountProperty = BindableProperty.Create(nameof(VisibleHeaderCount), typeof(int), typeof(SfTabView), -1);

        readonly StackLayout header = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly Grid body = new Grid();

        public SfTabView()
        {
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition());
            Children.Add(header, 0, 0);
            Children.Add(body, 0, 1);
            Items.CollectionChanged += (s, e) => Build();
        }

        public ObservableCollection<SfTabItem> Items { get; } = new ObservableCollection<SfTabItem>();
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public int VisibleHeaderCount { get => (int)GetValue(VisibleHeaderCountProperty); set => SetValue(VisibleHeaderCountProperty, value); }
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        void Build()
        {
            header.Children.Clear();
            body.Children.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                int index = i;
                var button = new Button { HorizontalOptions = LayoutOptions.FillAndExpand };
                button.SetBinding(Button.TextProperty, new Binding(nameof(SfTabItem.Title), source: Items[i]));
                button.Clicked += (s, e) => SelectedIndex = index;
                header.Children.Add(button);
                body.Children.Add(Items[i]);
            }
            Select(false);
        }

        void Select(bool raise)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].IsVisible = i == SelectedIndex;
                ((Button)header.Children[i]).FontAttributes = i == SelectedIndex ? FontAttributes.Bold : FontAttributes.None;
            }
            if (raise) SelectionChanged?.Invoke(this, new SelectionChangedEventArgs { Index = SelectedIndex });
        }
    }
}
