/*
 * Page that logs an analytics event when created, then loads its markup and sets its icon and
 * title.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class SharePage : ContentPage
    {
        public SharePage()
        {
            Analytics.TrackEvent("SharePage Start");

            InitializeComponent();

            // Set after InitializeComponent, so these values replace any icon or title given in
            // the markup.
            IconImageSource = "share";
            Title = Models.Language.GetString("132");
        }
    }
}
