/*
 * Logs an analytics event when the page is constructed and, each time a RatePageViewModel becomes
 * the binding context, hands it the page's two input controls.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels.New.Vietnam;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RatePage : ContentPage
	{
		public RatePage()
		{
            Analytics.TrackEvent("VNDRatePage Start");
            InitializeComponent();
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A non-null binding context of any other type makes this cast throw, while a null
            // context skips the wiring.
            RatePageViewModel model = (RatePageViewModel)BindingContext;
            if (model == null)
                return;
            model.entry1 = input1;
            model.entry2 = input2;
        }

    }
}
