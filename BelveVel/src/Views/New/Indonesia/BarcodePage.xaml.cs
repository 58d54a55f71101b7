/*
 * Xamarin.Forms page that logs an App Center event, then loads its compiled XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodePage : ContentPage
    {
        public BarcodePage()
        {
            // Logged first, so the event is sent even if loading the layout throws.
            Analytics.TrackEvent("IDRBarcodePage Start");
            InitializeComponent();
        }
    }
}
