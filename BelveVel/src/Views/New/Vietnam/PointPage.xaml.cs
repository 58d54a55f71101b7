/*
 * Page code-behind that logs an App Center event each time it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointPage : ContentPage
    {
        public PointPage()
        {
            // Sent before InitializeComponent, so it is recorded even if loading the markup
            // throws.
            Analytics.TrackEvent("VNDPointPage Start");
            InitializeComponent();
        }
    }
}
