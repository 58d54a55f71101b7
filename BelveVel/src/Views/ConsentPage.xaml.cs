/*
 * Page code-behind that records an App Center analytics event each time it is constructed, then
 * loads its compiled XAML.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentPage : ContentPage
    {
        public ConsentPage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if building the
            // layout throws.
            Analytics.TrackEvent("ConsentPage Start");
            InitializeComponent();
        }
    }
}
