using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.Vietnam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            // Logged before InitializeComponent, so the event is recorded even if loading the
            // layout fails.
            Analytics.TrackEvent("VNDRegisterPage Start");
            InitializeComponent();
        }

        /// <summary>
        /// Gives the view model a reference to ScrollView1. A BindingContext that is not a
        /// RegisterPageViewModel makes the cast throw; null is ignored.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (this.BindingContext == null)
                return;
            ((RegisterPageViewModel)this.BindingContext).scrollView = ScrollView1;
        }
    }
}
