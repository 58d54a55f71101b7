using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessagesPage" /> class.
        /// </summary>
        public MessagesPage()
        {
            // Tracked before InitializeComponent, so the page open is recorded even if loading the
            // XAML throws.
            Analytics.TrackEvent("IDRMessagePage Start");
            InitializeComponent();
        }
    }
}
