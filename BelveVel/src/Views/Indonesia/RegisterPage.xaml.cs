/*
 * A registration page that logs an App Center event when built and passes its ScrollView1 control
 * to its RegisterPageViewModel binding context.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.Indonesia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            Analytics.TrackEvent("IDRRegisterPage Start");
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context skips the handoff. Any other context that is not a
            // RegisterPageViewModel makes the cast throw InvalidCastException.
            if (this.BindingContext == null)
                return;
            ((RegisterPageViewModel)this.BindingContext).scrollView = ScrollView1;
        }
    }
}
