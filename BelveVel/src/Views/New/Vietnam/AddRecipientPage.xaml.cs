/*
 * Code-behind for a XAML-compiled Xamarin.Forms page whose constructor logs an App Center event,
 * then builds the page's controls.
 */
using BelveVel.Service;
using BelveVel.ViewModels;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRecipientPage : ContentPage
    {
       public AddRecipientPage()
        {
            // The event is logged before InitializeComponent, so it is recorded even if building
            // the controls fails.
            Analytics.TrackEvent("VNDAddRecipientPage Start");
            InitializeComponent();
        }

     
     
    }
}
