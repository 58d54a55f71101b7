/*
 * Code-behind for another Xamarin.Forms page that only reports a start event to App Center and
 * then loads its XAML layout.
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
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BelveVel.Views.New.Indonesia
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            // The event name is fixed and carries no properties, so every time this page is
            // constructed it sends the same event.
            Analytics.TrackEvent("IDRMainPage Start");
            InitializeComponent();
        }
    }
}
