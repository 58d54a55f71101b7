/*
 * Records a start event with App Center Analytics, builds the XAML, then gives any
 * RatePageViewModel set as binding context the page's two input fields.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.New.Philippines;
using Xamarin.Forms;

namespace BelveVel.Views.New.Philippines
{
    public partial class RatePage : ContentPage
    {
        public RatePage()
        {
            Analytics.TrackEvent("PHPRatePage Start");
            InitializeComponent();
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A direct cast, so a context of another type throws, while a cleared (null) context
            // returns early.
            RatePageViewModel vm = (RatePageViewModel)BindingContext;
            if (vm == null)
                return;

            vm.entry1 = input1;
            vm.entry2 = input2;
        }
    }
}
