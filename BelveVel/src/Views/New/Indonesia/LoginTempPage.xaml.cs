/*
 * Defines a XAML-compiled page that logs an App Center event each time it is constructed.
 */
using BelveVel.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginTempPage : ContentPage
    {
        public LoginTempPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if loading the XAML
            // throws.
            Analytics.TrackEvent("IDRLoginTempPage Start");
            InitializeComponent();
        }
    }
}
