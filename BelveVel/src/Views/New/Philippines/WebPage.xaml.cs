/*
 * Shows a WebView page that hands each link the device can open to another app or browser through
 * the launcher, and loads other links inside the WebView itself. The allowNextNavigation flag lets
 * the one navigation raised by that reassigned Source pass uncancelled.
 */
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

        async void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (allowNextNavigation)
            {
                allowNextNavigation = false;
                return;
            }
            var url = e.Url;
            // Set before any await, so the WebView sees the cancel before it begins loading.
            e.Cancel = true;
            if (await Launcher.CanOpenAsync(url))
            {
                await Launcher.OpenAsync(url);
            }
            else
            {
                // Without the flag, that Source change would be cancelled and handled here again.
                allowNextNavigation = true;
                ((WebView)sender).Source = url;
            }
        }

        bool allowNextNavigation;
    }
}
