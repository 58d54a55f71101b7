/*
 * Xamarin.Forms page that logs an App Center event on construction, then loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using BelveVel.ViewModels;

namespace BelveVel.Views
{
    public partial class MessageUrlPage : ContentPage
    {
        public MessageUrlPage()
        {
            // Logging comes first, so the event is recorded even if loading the layout throws.
            Analytics.TrackEvent("MessageUrlPage Start");
            InitializeComponent();
        }
    }
}
