/*
 * Upload page for an ARC that logs an analytics event, loads its XAML layout, then sets its title.
 */
using BelveVel.ViewModels.Indonesia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanARCPage : ContentPage
    {
        public ScanARCPage()
        {
            Analytics.TrackEvent("IDRScanARCPage Start");
            InitializeComponent();
            // Set after InitializeComponent, so it overrides any title given in the XAML.
            Title = "Upload ARC";
        }
    }
}
