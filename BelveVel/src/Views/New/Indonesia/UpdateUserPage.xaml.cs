/*
 * Page code-behind that records an App Center analytics event before building its XAML-defined
 * layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia
{
    public partial class UpdateUserPage : ContentPage
    {
        public UpdateUserPage()
        {
            Analytics.TrackEvent("IDRUpdateUserPage Start");
            // The event is sent before the layout loads, so it is still recorded if
            // InitializeComponent throws.
            InitializeComponent();
        }
    }
}
