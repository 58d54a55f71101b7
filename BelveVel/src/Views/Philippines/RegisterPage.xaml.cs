/*
 * Code-behind for a registration page that logs an analytics event on construction and hands its
 * ScrollView1 to a RegisterPageViewModel once that becomes the binding context.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.ViewModels.Philippines;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            Analytics.TrackEvent("PHPRegisterPage Start");
            InitializeComponent ();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Runs on every binding-context change; any other context type leaves the view model
            // untouched.
            if (BindingContext is RegisterPageViewModel viewModel)
                viewModel.scrollView = ScrollView1;
        }
    }
}
