/*
 * Builds the Philippines user page: it records an App Center analytics event when the page is
 * created, then loads the page's compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using BelveVel.ViewModels.New;
using Prism.Navigation;
using Newtonsoft.Json;
using System.Net.Http;
using BelveVel.Views.Philippines;
using BelveVel.Models;
using Microsoft.AppCenter.Analytics;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserPage : ContentPage
    {
        public UserPage()
        {
            Analytics.TrackEvent("PHUserPage Start");
            InitializeComponent();
        }
    }
}
