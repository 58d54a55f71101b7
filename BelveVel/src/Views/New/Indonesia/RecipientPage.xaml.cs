/*
 * Records an App Center analytics event whenever this recipient page is created, then builds its
 * layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Indonesia
{
    public partial class RecipientPage : ContentPage
    {
        public RecipientPage()
        {
            Analytics.TrackEvent("IDRRecipientPage Start");
            InitializeComponent();
        }
    }
}
