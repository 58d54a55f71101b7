/*
 * Page that records an App Center event when constructed, then builds its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
    public partial class BankAccountPage : ContentPage
    {
        public BankAccountPage(
            )
        {
            // Tracked before InitializeComponent, so it still fires if layout loading throws.
            Analytics.TrackEvent("VNDBankAccountPage Start");

            InitializeComponent();
        }


    }
}
