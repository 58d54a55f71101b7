/*
 * Filters navigation inside the page's web view: http and https loads go ahead, while every other
 * URL is canceled and handled in code. An fb: link goes to the OS launcher on iOS and to the
 * browser elsewhere. Links starting with next or checked close the flow through the bound view
 * model's Confirm, and checked sets IsCheck first. If any step throws, a page chosen from
 * AppData.CountryId opens instead.
 */
using System;
using Microsoft.AppCenter.Analytics;
using BelveVel.Models;
using BelveVel.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageUrlWebPage : ContentPage
    {
        public MessageUrlWebPage()
        {
            Analytics.TrackEvent("MessageUrlWebPage Start");
            InitializeComponent();
        }

        /// <summary>
        /// Receives each navigation before it loads, so OpenUrl can still stop it through e.Cancel.
        /// </summary>
        void WebViewOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            OpenUrl(e);
        }

        void OpenUrl(WebNavigatingEventArgs e)
        {
            try
            {
                // The prefix checks ignore case, so HTTPS: also passes, and returning without
                // setting Cancel lets the web view load the page as usual.
                if (e.Url.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) || e.Url.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }

                // if the reloaded view occurs, the process is canceled.
                e.Cancel = true;

                if (e.Url.StartsWith("fb:", StringComparison.InvariantCultureIgnoreCase))
                {
                    // If you're opening in ios and continue to the Facebook URL scheme, he said that it was impossible.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Launcher.OpenAsync(e.Url);
                    }
                    else
                    {
                        //It can't be opened with a browser in openasync on ios.
                        Browser.OpenAsync(e.Url);
                    }
                    return;
                }

                // callback url of "no need"
                if (e.Url.StartsWith("next", StringComparison.InvariantCultureIgnoreCase))
                {
                    ((MessageUrlWebPageViewModel)this.BindingContext).Confirm();
                    return;
                }

                // "no longer need" callback url
                if (e.Url.StartsWith("checked", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Checkbox is checked when back
                    var viewModel = (MessageUrlWebPageViewModel)this.BindingContext;
                    // IsCheck is set before Confirm, so Confirm runs with the checked state
                    // already in place.
                    viewModel.IsCheck = true;
                    viewModel.Confirm();
                }
            }
            catch
            {
                // Reached when anything in the try throws, such as a null e.Url or a
                // BindingContext that is not a MessageUrlWebPageViewModel.
                var url = "";

                if (AppData.CountryId == (int)Models.Language.Types.IDR)
                {
                    url = "https://www.facebook.com/example.page.id";
                }
                else if (AppData.CountryId == (int)Models.Language.Types.VND)
                {
                    url = "https://www.facebook.com/example.page.vn";
                }
                else if (AppData.CountryId == (int)Models.Language.Types.PHP)
                {
                    url = "https://www.facebook.com/example.page.ph";
                }
                Xamarin.Essentials.Browser.OpenAsync(url);
            }
        }
    }
}
