using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        public WebPage()
        {
            Analytics.TrackEvent("PHPWebPage Start");
            InitializeComponent();
        }

        /// <summary>
        /// Runs for every navigation, including the first load of the bound Url. Any address the
        /// device can hand to another app is opened there instead of inside the page.
        /// </summary>
        async void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (await Launcher.CanOpenAsync(e.Url))
            {
                await Launcher.OpenAsync(e.Url);
                // Set after the await, so the WebView may already have begun loading before it
                // sees the cancel.
                e.Cancel = true;
            }
        }
    }
}
