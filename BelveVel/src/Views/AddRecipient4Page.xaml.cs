/*
 * Xamarin.Forms page code-behind that logs an App Center analytics event, loads its compiled XAML
 * layout and sets its title when constructed.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRecipient4Page : ContentPage
    {
        public AddRecipient4Page()
        {
            // Logged before InitializeComponent, so the event is sent even if loading the layout
            // throws.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("AddRecipient4Page Start");
            InitializeComponent();

            Title = $"Recipient's information";
        }

    }
}
