/*
 * Xamarin.Forms page that logs an App Center event when it is constructed, then loads its XAML
 * layout.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Syncfusion.XForms.Chat;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class GuestChatPage : ContentPage
    {
        #region Constructor
        public GuestChatPage()
        {
            // Sent before InitializeComponent, so the event is logged even if loading the layout
            // throws.
            Analytics.TrackEvent("GuestChatPage Start");
            InitializeComponent();
        }
        #endregion
    }
}
