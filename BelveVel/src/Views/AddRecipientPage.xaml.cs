/*
 * Page code-behind that logs an App Center analytics event, then builds the XAML-defined layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class AddRecipientPage : ContentPage
    {
        public AddRecipientPage()
        {
            Analytics.TrackEvent("AddRecipientPage Start");
            InitializeComponent();
        }
    }
}
