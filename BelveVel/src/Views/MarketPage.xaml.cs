/*
 * Page code-behind that records an App Center event on creation, loads its XAML, then sets a
 * localized title.
 */
using BelveVel.Models;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views
{
    public partial class MarketPage : ContentPage
    {
        public MarketPage()
        {
            Analytics.TrackEvent("MarketPage Start");
            InitializeComponent();
            // Set after InitializeComponent so it replaces any title the XAML assigns.
            this.Title = Language.GetString("130");
        }
    }
}
