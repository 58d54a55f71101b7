/*
 * Code-behind for a compiled XAML page that records an analytics event when it is constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreViewPage : ContentPage
    {
        public PreViewPage()
        {
            // The event is tracked before InitializeComponent, so it is logged even if loading the
            // layout throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("IDRPreViewPage Start", null);
            InitializeComponent();
        }
    }
}
