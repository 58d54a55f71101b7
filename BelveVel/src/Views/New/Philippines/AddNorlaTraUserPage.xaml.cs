/*
 * Xamarin.Forms page that records an App Center analytics event, then builds its XAML layout.
 */
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class AddNorlaTraUserPage : ContentPage
    {
        public AddNorlaTraUserPage()
        {
            // Sent before InitializeComponent, so the event is recorded even if the layout fails
            // to load.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PHPAddNorlaTraUserPage Start");
            InitializeComponent();
        }
    }
}
