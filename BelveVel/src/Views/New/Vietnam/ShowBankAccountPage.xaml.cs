/*
 * Popup page that records an analytics event when created, builds its XAML layout, and runs one
 * shared hook both at construction and whenever its binding context changes.
 */
using Microsoft.AppCenter.Analytics;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Share.Abstractions;

namespace BelveVel.Views.New.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShowBankAccountPage : PopupPage
	{

        public ShowBankAccountPage ()
		{
            // Logged before InitializeComponent, so the event is recorded even if building the
            // layout throws.
            Analytics.TrackEvent("VNDShowBankAccountPage Start");
            InitializeComponent();
            AnnounceBindingContext();
  
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            AnnounceBindingContext();
        }

        void AnnounceBindingContext()
        {

        }
   
    }
}
