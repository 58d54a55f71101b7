/*
 * Compiled-XAML Xamarin.Forms page that sends an App Center analytics event each time it is
 * constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {

        public MainPage()
        {
            // Tracked before InitializeComponent, so the event is recorded even if building the
            // XAML layout throws.
            Analytics.TrackEvent("VNDMainPage Start");
            InitializeComponent();
        }

    }
}
