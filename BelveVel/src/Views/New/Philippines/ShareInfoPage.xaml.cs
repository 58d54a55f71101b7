/*
 * Code-behind for a XAML content page that sends an analytics event on construction, then loads
 * its compiled markup.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareInfoPage : ContentPage
    {
        public ShareInfoPage()
        {
            // Sent before InitializeComponent, so it is logged even if loading the markup throws.
            Analytics.TrackEvent("PHPShareInfoPage Start");
            InitializeComponent();
        }
    }
}
