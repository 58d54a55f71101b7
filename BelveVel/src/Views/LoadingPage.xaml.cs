/*
 * Compiled XAML page; construction logs an analytics event, then builds the markup layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        
        public LoadingPage()
        {
            // Sent first, so it records even if layout loading throws.
            Analytics.TrackEvent("LoadingPage Start");
            InitializeComponent();
        }
    }
}
