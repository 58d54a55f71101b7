/*
 * Page whose constructor logs an analytics event, then builds its XAML layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class PointPage : ContentPage
    {
        public PointPage()
        {
            // Runs before InitializeComponent, so the event is tracked even if layout loading
            // throws.
            Analytics.TrackEvent("PHPPointPage Start");
            InitializeComponent();
        }
    }
}
