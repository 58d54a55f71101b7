/*
 * Page that logs an App Center event, then builds its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class RecipientPage : ContentPage
    {
        public RecipientPage()
        {
			// Tracked first, so it's recorded even if InitializeComponent throws.
			Analytics.TrackEvent("PHPRecipientPage Start");
			InitializeComponent();
        }
    }
}
