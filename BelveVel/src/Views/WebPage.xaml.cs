/*
 * Xamarin.Forms page that logs an App Center event each time it is created.
 */
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views {
    public partial class WebPage : ContentPage {


        public WebPage() {
            // Tracked before InitializeComponent, so a XAML loading failure still records the
            // event.
            Analytics.TrackEvent("WebPage Start");

            InitializeComponent();
        }

       
    }
}
