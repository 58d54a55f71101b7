/*
 * Code-behind for a XAML page that logs an App Center event when constructed, then loads its
 * markup and sets its title.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRecipient2Page : ContentPage
    {
        public AddRecipient2Page()
        {
            // Tracked before InitializeComponent, so the event is still recorded if loading the
            // XAML throws.
            Analytics.TrackEvent("AddRecipient2Page Start");

            InitializeComponent();
            this.Title = "Thông tin người nhận";
        }
    }
}
