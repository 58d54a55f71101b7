/*
 * Popup page that logs an App Center event on creation, loads its compiled XAML, then calls
 * AnnounceBindingContext both there and on every binding-context change; that method's body is
 * empty, so both calls do nothing.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Prism.Services;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.ViewModels;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;

namespace BelveVel.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPopup : PopupPage {
        public CustomPopup() {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("CustomPopup Start");
            InitializeComponent();
            AnnounceBindingContext();
        }
        protected override void OnBindingContextChanged() {
            // The base call runs first so the new context reaches the XAML's children before the
            // hook runs.
            base.OnBindingContextChanged();
            AnnounceBindingContext();
        }
        void AnnounceBindingContext() {
        }
    }
}
