/*
 * Starts the Prism (DryIoc) Xamarin.Forms application. OnInitialized registers the Syncfusion
 * license, loads the XAML resources and turns off iOS scaling of named font sizes. It then seeds
 * the shared AppData state, sets the bar colour from the language and opens LoadingPage.
 */
using Prism;
using Prism.Ioc;
using BelveVel.ViewModels;
using BelveVel.Views;
using BelveVel.Service;
using Xamarin.Forms;
using Syncfusion.Licensing;
using Acr.UserDialogs;
using BelveVel.Models;
using System;
using Newtonsoft.Json;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace BelveVel
{
    public partial class App : Prism.DryIoc.PrismApplication
    {
        INotificationManager notificationManager;       

        /// <summary>
        /// Passing a null initializer means no platform-specific registrations are supplied.
        /// </summary>
        public App() : this(null) { }

        public App(IPlatformInitializer initializer) : base(initializer) { }

        protected override async void OnInitialized()
        {
            // The license is registered before InitializeComponent, so any Syncfusion controls
            // built from XAML find it.
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            InitializeComponent();
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.SetEnableAccessibilityScalingForNamedFontSizes(Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.iOS>(), false);
            // A new identifier is made only when none exists, so an existing value is kept.
            if (string.IsNullOrEmpty(AppData.DeviceID))
            {
                AppData.DeviceID = Guid.NewGuid().ToString();
            }

            // These values are reset to their starting state on each launch.
            AppData.AppType = 0;
            AppData.LoginStatus = 0;
            AppData.ChangePhone = 0;
            AppData.Banks = new System.Collections.Generic.List<string>();

            if (AppData.AppType != 0)
            {
                AppData.Language = AppData.AppType;
            }

            // The default colour is replaced only when the language is IDR.
            this.Resources["BarColor"] = "#FF9D00";
            if (AppData.Language == (int)Models.Language.Types.IDR)
            {
                this.Resources["BarColor"] = "#c70e0e"; 
            }

            // The Prism URI makes a NavigationPage whose root is LoadingPage.
            await NavigationService.NavigateAsync("NavigationPage/LoadingPage");

        }

        private void ShowNotification(string title, string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
            });
        }
    }
}
