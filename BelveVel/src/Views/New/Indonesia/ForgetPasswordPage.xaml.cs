/*
 * A Xamarin.Forms page whose constructor records an App Center analytics event, then builds its
 * compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BelveVel.Models;

using BelveVel.Service;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class ForgetPasswordPage : ContentPage
    {
        public ForgetPasswordPage()
        {
    		// The event is sent before InitializeComponent, so it is tracked even if loading the
    		// layout throws.
    		Microsoft.AppCenter.Analytics.Analytics.TrackEvent("IDRForgetPasswordPage Start");
            InitializeComponent();
        }
    }
}
