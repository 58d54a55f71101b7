/*
 * Page constructor that records an App Center analytics event each time it is built, then loads
 * its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using BelveVel.ViewModels.New.Philippines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    public partial class AddRecipientPage : ContentPage
    {
        public AddRecipientPage()
        {
            // Tracked before InitializeComponent, so the event is logged even if loading the XAML
            // throws.
            Analytics.TrackEvent("PHPAddRecipientPage Start");
            InitializeComponent();
        }
    }
}
