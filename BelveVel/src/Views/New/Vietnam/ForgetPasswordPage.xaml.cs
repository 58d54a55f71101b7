/*
 * Xamarin.Forms page code-behind that logs an App Center analytics event before loading its
 * compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPasswordPage : ContentPage
    {
        public ForgetPasswordPage()
        {
            // Tracked before InitializeComponent, so the event is sent even if loading the XAML
            // throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDForgetPasswordPage Start");

            InitializeComponent();
        }
    }
}
