/*
 * Logs a start event to App Center analytics, then loads the page's compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedPage : ContentPage
    {
        public SharedPage()
        {
            // Tracked before InitializeComponent, so the call runs even if loading the XAML
            // throws.
            Analytics.TrackEvent("PHPSharedPage Start");
            InitializeComponent();
        }
    }
}
