/*
 * Page that logs an App Center event when constructed, then loads its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Vietnam
{
    public partial class QRCodePage : ContentPage
    {
        public QRCodePage()
        {
            // Tracked before InitializeComponent, so it is logged even if loading the layout
            // throws.
            Analytics.TrackEvent("VNDQRCodePage Start");
            InitializeComponent();


        }
    }
}
