namespace BelveVel.Views.New.Vietnam
{
    using Microsoft.AppCenter.Analytics;
    using System;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        private string allowedUrl;

        public WebPage()
        {
            Analytics.TrackEvent("VNDWebPage Start");
            InitializeComponent();
        }

        private async void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Pages under the payment service address stay inside this WebView; the prefix
            // comparison is case-sensitive.
            if (e.Url.StartsWith("https://api2.payservice.example"))
            {
                return;
            }
            if (e.Url == allowedUrl)
            {
                allowedUrl = null;
                return;
            }

            // Other links go to the device's browser. Cancel is set before any await; a URL the
            // launcher does not accept is loaded here again, and that load is let through above.
            e.Cancel = true;
            var url = e.Url;
            if (await Launcher.CanOpenAsync(url))
            {
                await Launcher.OpenAsync(url);
            }
            else
            {
                allowedUrl = url;
                ((WebView)sender).Source = url;
            }
        }
    }
}
