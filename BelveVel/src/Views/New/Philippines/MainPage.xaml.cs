/*
 * Xamarin.Forms page whose constructor sends an App Center analytics event, then builds its
 * XAML-defined layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            Analytics.TrackEvent("PHPMainPage Start");
            InitializeComponent();
        }
    }
}
