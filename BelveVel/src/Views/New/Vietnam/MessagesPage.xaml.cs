/*
 * Code-behind for a XAML page that logs an App Center event on construction, loads its markup,
 * then subscribes to the Syncfusion tab view's SelectionChanged event.
 */
using Microsoft.AppCenter.Analytics;
using Syncfusion.XForms.TabView;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        public MessagesPage()
        {
            Analytics.TrackEvent("VNDMessagesPage Start");
            InitializeComponent();

            // This must follow InitializeComponent, because the tabView field is assigned only
            // when the XAML loads.
            tabView.SelectionChanged += Tabview_SelectionChanging;
        }

        private void Tabview_SelectionChanging(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {

        }

    }
}
