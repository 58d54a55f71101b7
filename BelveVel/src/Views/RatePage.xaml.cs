using System.Text;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Microsoft.AppCenter.Analytics;


namespace BelveVel.Views
{
    public partial class RatePage : ContentPage
    {
        public RatePage()
        {
            // Logged before InitializeComponent, so every construction is counted even if XAML
            // loading throws.
            Analytics.TrackEvent("RatePage Start");
            InitializeComponent();
            this.IconImageSource = "exchange";
            this.Title = Models.Language.GetString("135");

        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModels.RatePageViewModel vm = (ViewModels.RatePageViewModel)this.BindingContext;
            if (vm == null)
                return;
            // The view model gets direct references to both amount entries, so the cast fails
            // unless BindingContext is a RatePageViewModel; any other context breaks this
            // override.
            vm.entry1 = this.input1;
            vm.entry2 = this.input2;
        }
    }
}
