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

            // Other links go to the device's browser, and in-app navigation is cancelled only when
            // the launcher accepts the URL.
            if (await Launcher.CanOpenAsync(e.Url))
            {
                await Launcher.OpenAsync(e.Url);
                e.Cancel = true;
            }
        }
    }
}
