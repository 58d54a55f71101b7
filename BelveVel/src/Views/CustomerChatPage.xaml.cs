using Microsoft.AppCenter.Analytics;
using BelveVel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerChatPage : ContentPage
    {
        public CustomerChatPage()
        {
            // Logged before InitializeComponent, so the event is sent even if XAML loading fails.
            Analytics.TrackEvent("CustomerChatPage Start");
            InitializeComponent();
        }

        /// <summary>
        /// Hands the named SfChat control to the view model on every context change; a context that
        /// is not CustomerChatPageViewModel is skipped.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is CustomerChatPageViewModel viewModel)
                viewModel.sfChat = sfChat;
        }
    }
}
