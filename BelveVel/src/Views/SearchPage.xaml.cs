/*
 * Records an analytics event, loads the XAML layout, then sets the page's icon and localized
 * title.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.Models;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        public SearchPage()
        {
            // Sent before InitializeComponent, so it is recorded even if layout loading throws.
            Analytics.TrackEvent("SearchPage Start");
            InitializeComponent();
            IconImageSource = "transaction";
            Title = Language.GetString("148");
        }
    }
}
