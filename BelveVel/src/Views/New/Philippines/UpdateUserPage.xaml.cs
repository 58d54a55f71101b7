/*
 * Builds a XAML page whose constructor logs an App Center analytics event, then loads the layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class UpdateUserPage : ContentPage
    {
        public UpdateUserPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if XAML loading
            // throws.
            Analytics.TrackEvent("PHPUpdateUserPage Start");
            InitializeComponent();
        }
    }
}
