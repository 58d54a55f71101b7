/*
 * A XAML-compiled page whose constructor logs an analytics event, then builds its controls from
 * markup.
 */
using Microsoft.AppCenter.Analytics;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SMSPage : ContentPage
    {
        public SMSPage()
        {
            // Sent before InitializeComponent, so the event is recorded even if building the
            // controls throws.
            Analytics.TrackEvent("IDRSMSPage Start");

            InitializeComponent();
        }
    }
}
