/*
 * Page that records an App Center analytics event on construction, then loads its XAML layout.
 */
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    public partial class UpdateUserPage : ContentPage
    {
        public UpdateUserPage()
        {
            // Runs before InitializeComponent, so the event is recorded even if loading the layout
            // throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDUpdateUserPage Start");
            InitializeComponent();
        }
    }
}
