using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels;
using Xamarin.Forms;

namespace BelveVel.Views
{
    public partial class Rate2Page : ContentPage
    {
        public Rate2Page()
        {
            Analytics.TrackEvent("Rate2Page Start");

            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Direct cast throws InvalidCastException if the page is bound to any other view model
            // type; a null BindingContext is skipped.
            var viewModel = (Rate2PageViewModel)BindingContext;
            if (viewModel == null)
                return;

            // Hands the view model direct references to both amount entries.
            viewModel.entry1 = input1; //1
            viewModel.entry2 = input2; //2
        }
    }
}
