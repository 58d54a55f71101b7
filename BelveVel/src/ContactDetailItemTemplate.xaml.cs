/*
 * Code-behind for a compiled-XAML item-template view that reports each construction to App Center
 * analytics before loading its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BelveVel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactDetailItemTemplate : ContentView
    {
        public ContactDetailItemTemplate()
        {
            Analytics.TrackEvent("ContactDetailItemTemplate Start");

            // Builds the child elements declared in the XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
