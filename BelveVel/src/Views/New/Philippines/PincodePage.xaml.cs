/*
 * XAML page whose constructor logs an App Center analytics event, then builds its compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PincodePage : ContentPage
    {
        public PincodePage()
        {
            Analytics.TrackEvent("PHPPincodePage Start");

            // Controls declared in the XAML exist only after this call.
            InitializeComponent();
        }
    } 
}
