/*
 * Page code-behind that logs an App Center analytics event, then builds its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class ChangePhonePage : ContentPage
    {
        public ChangePhonePage()
        {
            // Logged on every construction, before the layout exists.
            Analytics.TrackEvent("ChangePhonePage Start");
            InitializeComponent ();
        }
    }
}
