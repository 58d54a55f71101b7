/*
 * Page code-behind that logs an App Center analytics event on each construction, then loads its
 * compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PincodePage : ContentPage
    {
        public PincodePage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if loading the
            // XAML throws.
            Analytics.TrackEvent("PincodePage Start");

            InitializeComponent();
        }

    }
}
