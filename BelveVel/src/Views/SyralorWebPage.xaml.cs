/*
 * Records an analytics event when the page is built, then, whenever the binding context changes,
 * registers a callback on syralorView that runs the view model's back step and waits for it to
 * finish.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Models;
using BelveVel.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyralorWebPage : ContentPage
    {
        public SyralorWebPage()
        {
            Analytics.TrackEvent("SyralorWebPage Start");

            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context of another type throws InvalidCastException here.
            var viewModel = (SyralorWebPageViewModel)BindingContext;

            // The callback ignores its argument and blocks until OnBackAsync completes.
            syralorView.RegisterAction(data => viewModel.OnBackAsync().GetAwaiter().GetResult());
        }
    }
}
