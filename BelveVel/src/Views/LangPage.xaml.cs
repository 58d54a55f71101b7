/*
 * Compiled XAML page whose constructor logs an App Center event and then builds its markup layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LangPage : ContentPage
    {
        public LangPage()
        {
            Analytics.TrackEvent("LangPage Start");
            InitializeComponent();
        }
    }
}
