/*
 * Page that logs an analytics event when constructed, then loads its XAML layout.
 */
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class SMSPage : ContentPage
    {
        public SMSPage()
        {
            // AppCenter Trace Start
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("SMSPage Start");

            InitializeComponent();
            // Hides the navigation bar's back button when this page is shown inside a
            // NavigationPage.
            NavigationPage.SetHasBackButton(this, false);
        }
    }
}
