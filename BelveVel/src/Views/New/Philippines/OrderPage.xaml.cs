/*
 * Records an App Center analytics event each time this order page is constructed, then builds its
 * XAML-compiled layout.
 */
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderPage : ContentPage
    {
        public OrderPage()
        {
            Analytics.TrackEvent("PHPOrderPage Start");
            InitializeComponent();
        }
    }
}
