/*
 * Cancels each navigation in the embedded web view and hands the URL to the system launcher, and
 * loads back into the view only those URLs the launcher cannot open.
 */
using Microsoft.AppCenter.Analytics;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    public partial class WebPage : ContentPage
    {
        private string allowedUrl;

        public WebPage()
        {
            Analytics.TrackEvent("IDRWebPage Start");
            InitializeComponent();
        }

        private async void Browser_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // A URL this handler set as Source passes once and is then cleared, so the reload
            // isn't cancelled and reassigned again.
            if (e.Url == allowedUrl)
            {
                allowedUrl = null;
                return;
            }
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
