/*
 * A XAML-compiled page that logs an App Center analytics event each time it is constructed.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ScanPage : ContentPage
  {
    public ScanPage()
    {
      // The concatenated event name is "IDRRScanPage Start", with no space between the two parts.
      Microsoft.AppCenter.Analytics.Analytics.TrackEvent("IDRR" + "ScanPage Start");
      InitializeComponent();
    }
  }
}
