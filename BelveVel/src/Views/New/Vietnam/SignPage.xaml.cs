/*
 * Code-behind for a page that logs an App Center analytics event on construction, then loads its
 * XAML layout.
 */
using Microsoft.AppCenter.Analytics;

using Rg.Plugins.Popup.Extensions;


using Xamarin.Forms;
namespace BelveVel.Views.New.Vietnam
{
    public partial class SignPage : ContentPage
    {
        public SignPage()
        {
            // Tracked before InitializeComponent, so the event is sent even if loading the layout
            // throws.
            Analytics.TrackEvent("VNDSignPage Start");
            InitializeComponent();
        }
    }
}
