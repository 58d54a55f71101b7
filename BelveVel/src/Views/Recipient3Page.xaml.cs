/*
 * Page that records an App Center event when constructed, loads its XAML layout, then sets its
 * title.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views
{
    public partial class Recipient3Page : ContentPage
    {
        public Recipient3Page()
        {
            Analytics.TrackEvent("Recipient3Page Start");
            InitializeComponent();
            // Set after InitializeComponent, so this replaces any title the XAML assigned.
            Title = "Recipient's information";
        }
    }
}
