/*
 * Code-behind for a Xamarin.Forms page that logs an analytics event when built, loads its XAML,
 * and hands its two input controls to whichever view model is bound.
 */
using BelveVel.ViewModels.New.Indonesia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RatePage : ContentPage
    {
        public RatePage()
        {
            Analytics.TrackEvent("IDRRatePage Start");
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A direct cast, so a non-null context of another type throws; a cleared (null)
            // context returns early.
            var vm = (RatePageViewModel)BindingContext;
            if (vm == null)
                return;
            // The input fields exist by now because the constructor ran InitializeComponent.
            vm.entry1 = input1;
            vm.entry2 = input2;
        }
    }
}
