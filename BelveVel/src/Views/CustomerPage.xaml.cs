/*
 * Page that logs an App Center event on creation, loads its XAML, then takes its icon from the
 * "customer" image and its title from Language.GetString key "134".
 */
using BelveVel.Models;
using BelveVel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerPage : ContentPage {
        public CustomerPage() {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CustomerPage Start");
            InitializeComponent();
            IconImageSource = "customer";
            Title = Language.GetString("134");
        }
    }
}
