/*
 * Creates a Xamarin.Forms content view from its XAML, recording an App Center event first.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel
{
    public partial class NavigationCardsListItemTemplate : ContentView
    {
        public NavigationCardsListItemTemplate()
        {
            // Sent before the layout loads, so failed constructions are still counted.
            Analytics.TrackEvent("NavigationCardsListItemTemplate Start");
            InitializeComponent();
        }
    }
}
