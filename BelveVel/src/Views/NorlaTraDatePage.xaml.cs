/*
 * Code-behind for a compiled-XAML Xamarin.Forms page that logs an analytics event when it is
 * constructed.
 */
using Microsoft.AppCenter.Analytics;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NorlaTraDatePage : ContentPage
    {
        public NorlaTraDatePage()
        {
            // Logged before InitializeComponent, so the event is sent even if loading the XAML
            // throws.
            Analytics.TrackEvent("NorlaTraDatePage Start");
            InitializeComponent();
        }
    }
}
