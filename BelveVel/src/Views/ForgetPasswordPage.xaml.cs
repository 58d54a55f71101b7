/*
 * A password-recovery page that records an App Center analytics event each time it is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPasswordPage : ContentPage
    {
        public ForgetPasswordPage()
        {
            // Runs before InitializeComponent, so the event is tracked even if XAML loading
            // throws.
            Analytics.TrackEvent("ForgetPasswordPage Start");

            InitializeComponent();
        }
    }
}
