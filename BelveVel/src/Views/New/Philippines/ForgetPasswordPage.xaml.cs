/*
 * Code-behind for a XAML page that logs an App Center event whenever an instance is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPasswordPage : ContentPage
    {
        public ForgetPasswordPage()
        {
            // Runs before InitializeComponent, so the event is logged even if loading the XAML
            // throws.
            Analytics.TrackEvent("PHPForgetPasswordPage Start");
            InitializeComponent();
        }
    }
}
