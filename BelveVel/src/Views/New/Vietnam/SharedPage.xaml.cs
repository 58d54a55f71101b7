/*
 * Shows a XAML-compiled page and logs an App Center analytics event each time one is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedPage : ContentPage
    {
        public SharedPage()
        {
            // Logged before InitializeComponent, so the event is still sent if loading the XAML
            // throws.
            Analytics.TrackEvent("VNDSharedPage Start");
            InitializeComponent();
        }
    }
}
