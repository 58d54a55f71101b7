/*
 * Logs the page's start to App Center analytics, builds the XAML layout, then sets the menu icon
 * and a localized title.
 */
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class CurrencyPage: ContentPage
    {
        public CurrencyPage()
        {
            Analytics.TrackEvent("CurrencyPage Start");
            InitializeComponent();
            IconImageSource = "exchange"; //選單icon
            Title = Models.Language.GetString("135");
        }
    }

}
