/*
 * Compiled XAML page that records an App Center analytics event when constructed, then builds its
 * controls from markup.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using BelveVel.Service;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Rate3Page : ContentPage
    {
        public Rate3Page()
        {
            
            // Logged before InitializeComponent, so the event is sent even if building the markup
            // fails.
            Analytics.TrackEvent("Rate3Page Start");
            InitializeComponent();
        }
        
    }
}
