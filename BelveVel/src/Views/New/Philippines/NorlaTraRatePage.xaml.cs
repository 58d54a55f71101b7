/*
 * Page that logs an analytics event when created, then hands its two input controls to its view
 * model each time the binding context changes.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.New.Philippines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NorlaTraRatePage : ContentPage
    {
        public NorlaTraRatePage()
        {
            Analytics.TrackEvent("PHPIRamitRatePage Start");
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A binding context of any other type makes this cast throw, while null skips the
            // handoff.
            NorlaTraRatePageViewModel viewmodel = (NorlaTraRatePageViewModel)BindingContext;
            if (viewmodel == null)
                return;
            viewmodel.entry1 = input1;
            viewmodel.entry2 = input2;
        }
    }
}
