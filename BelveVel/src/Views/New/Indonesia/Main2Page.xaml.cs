/*
 * Code-behind for a Xamarin.Forms page whose constructor reports a start event to App Center
 * Analytics and then builds the page from its XAML.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using BelveVel.Models;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using Syncfusion.ListView.XForms;
using Syncfusion.ListView.XForms.Control.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BelveVel.Views.New.Indonesia
{
    public partial class Main2Page : ContentPage
    {
        public Main2Page()
        {
            // Tracking comes before InitializeComponent, so the event is sent even if building the
            // markup then throws.
            Analytics.TrackEvent("IDRMain2Page Start");
            InitializeComponent();
        }
    }
}
