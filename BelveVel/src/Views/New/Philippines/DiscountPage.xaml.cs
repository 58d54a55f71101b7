/*
 * A Xamarin.Forms page that logs an App Center analytics event, then loads its compiled XAML
 * layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DiscountPage : ContentPage
    {
        public DiscountPage()
        {
            // Runs before InitializeComponent, so the event is recorded even if building the
            // layout throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("PHPDiscountPage Start");

            InitializeComponent();
        }
    }
}
