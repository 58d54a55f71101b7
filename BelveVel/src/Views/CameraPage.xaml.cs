/*
 * Records an App Center analytics start event, then builds the page's XAML-defined layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class CameraPage : ContentPage
    {
        public CameraPage()
        {
            Analytics.TrackEvent("CameraPage Start");
            InitializeComponent();
        }
    }
}
