/*
 * Xamarin.Forms page that logs an App Center event whenever it is constructed, then loads its
 * XAML.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;


namespace BelveVel.Views.Vietnam
{
    public partial class ExchangePage : ContentPage
    {
        public ExchangePage()
        {
            Analytics.TrackEvent("VNDExchangePage Start", null);
            InitializeComponent();
        }
    

    }
}
