/*
 * Page code-behind that logs an App Center event when constructed, then loads its XAML layout and
 * sets its title.
 */
using Xamarin.Forms;

using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views
{
    public partial class Recipient2Page : ContentPage
    {
        public Recipient2Page()
        {
            Analytics.TrackEvent("Recipient2Page Start");
            // Builds the XAML-defined controls, so code touching them must run after this call.
            InitializeComponent();

            Title = "Thông tin người nhận";
        }
    }
}
