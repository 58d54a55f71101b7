/*
 * Defines a Xamarin.Forms page whose constructor logs an App Center analytics event, then loads
 * its compiled XAML layout.
 */
using System.Security.Authentication;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreViewPage : ContentPage
    {
        public PreViewPage()
        {
            // Called before InitializeComponent, so the event is logged even if loading the layout
            // throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PHPPreViewPage Start");
            InitializeComponent();
        }
    }
}
