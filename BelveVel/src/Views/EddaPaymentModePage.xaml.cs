/*
 * Page code-behind that records an App Center event, then loads its compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EddaPaymentModePage : ContentPage
    {
        public EddaPaymentModePage()
        {
            // Tracked before InitializeComponent, so the event is sent even if loading the XAML
            // throws.
            Analytics.TrackEvent("EddaPaymentModePage Start");
            InitializeComponent();
        }
    }
}
