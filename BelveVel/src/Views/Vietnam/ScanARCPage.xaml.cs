/*
 * Xamarin.Forms page code-behind that logs an App Center event, loads its XAML, then sets its
 * title.
 */
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;
using Plugin.Media.Abstractions;
using Prism.Navigation;
using BelveVel.ViewModels.Vietnam;
using Xamarin.Forms;

namespace BelveVel.Views.Vietnam
{
    public partial class ScanARCPage : ContentPage
    {
        public ScanARCPage()
        {
            Analytics.TrackEvent("VNDScanARCPage Start");
            InitializeComponent();
            // Set after InitializeComponent, so this title replaces any title the XAML sets.
            Title = "Tải ảnh thẻ cư trú";
        }
    }
}
