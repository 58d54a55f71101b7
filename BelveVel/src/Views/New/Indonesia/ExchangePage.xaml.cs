/*
 * Builds a Xamarin.Forms page that logs an App Center event on creation, then loads its XAML.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    public partial class ExchangePage : ContentPage
    {
        public ExchangePage()
        {
            Analytics.TrackEvent("IDRExchangePage Start");
            InitializeComponent();
            // Set after InitializeComponent, so it replaces any background the XAML assigns.
            BackgroundImageSource = "bg_idr";
        }
    }
}
