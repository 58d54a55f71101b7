/*
 * Xamarin.Forms page whose constructor logs an App Center event and then builds the controls
 * declared in its XAML.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using BelveVel.Models;
using BelveVel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MarketPage : ContentPage
    {
        public MarketPage()
        {
            // Sent each time the page is constructed, before any UI exists.
            Analytics.TrackEvent("VNDMarketPage Start");
            InitializeComponent();
        }
    }
}
