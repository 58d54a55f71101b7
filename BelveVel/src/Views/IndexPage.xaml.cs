/*
 * Builds the index page, sending a start analytics event before loading its XAML-defined layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class IndexPage : ContentPage
    {
        public IndexPage()
        {
            Analytics.TrackEvent("IndexPage Start");
            InitializeComponent();
        }
    }
}
