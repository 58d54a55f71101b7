/*
 * Builds the add-recipient page by logging a start event to App Center Analytics, loading the
 * compiled XAML, then setting two controls' text to black.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.Service;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRecipientPage : ContentPage
    {
        public AddRecipientPage()
        {
            Analytics.TrackEvent("IDRAddRecipientPage Start",null);

            InitializeComponent();
            // Location and Reson are set from the XAML by InitializeComponent, so these lines must
            // follow it or they would hit null references.
            Location.TextColor = Color.Black;
            Reson.TextColor = Color.Black;
        }
    }
}
