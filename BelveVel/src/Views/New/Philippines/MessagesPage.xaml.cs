/*
 * Xamarin.Forms page that logs an App Center event, then builds its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        public MessagesPage()
        {
            // Tracked before InitializeComponent, so it is recorded even if the layout fails.
            Analytics.TrackEvent("PHPMessagesPage Start");
            InitializeComponent();
        }
    }
}
