/*
 * Code-behind for a Xamarin.Forms page that logs an App Center analytics event when constructed,
 * then builds its XAML-defined layout.
 */
using Prism.Navigation;
using BelveVel.ViewModels.New;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using System.Resources;

namespace BelveVel.Views.New.Indonesia
{
    public partial class DiscountPage : ContentPage
    {
        public DiscountPage()
        {
            // The event is sent before InitializeComponent, so it is recorded even if loading the
            // XAML layout throws.
            Analytics.TrackEvent("IDRDiscountPage Start");
            InitializeComponent();
        }

        private void TabControl_TabSelected(object sender, UXDivers.Grial.TabSelectedEventArgs e)
        {

        }
    }


}
