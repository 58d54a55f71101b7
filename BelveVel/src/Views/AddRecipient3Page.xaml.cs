/*
 * Code-behind for a Xamarin.Forms page: constructing it logs an App Center event, loads the
 * compiled XAML and sets the title.
 */
using BelveVel.Service;
using BelveVel.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRecipient3Page : ContentPage
    {
        public AddRecipient3Page()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("AddRecipient3Page Start");
            InitializeComponent();
            // Set after InitializeComponent, so it overrides any Title given in the XAML.
            this.Title = "Recipient's information";
        }  
    }
}
