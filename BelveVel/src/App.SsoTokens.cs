/*
 * Sets up the Prism application: the constructor hands the platform initializer to the base class,
 * RegisterTypes fills the container through registration extension methods, and OnInitialized
 * starts the resources manager, loads the XAML and navigates to the sign-in root page.
 * RefreshTokens updates the account token and fills in missing profile fields in secure storage.
 * GoToRootPage is given to AppCenterService as a callback, which resets the main page.
 */
using BelveVel.Helpers;
using BelveVel.Services;
using BelveVel.ViewModels.GarbeviaPopups;
using BelveVel.Views;
using Microcharts;
using Prism;
using Prism.Ioc;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel
{
    public partial class App
    {
        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// The leading slash makes RootSsoPage the new navigation root, replacing any existing page
        /// stack.
        /// </summary>
        protected override async void OnInitialized()
        {
            StartResourcesManager();
            InitializeComponent();
            await NavigationService.NavigateAsync("/RootSsoPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForControlNavigation();
            containerRegistry.RegisterServicesAndViewModels();
            containerRegistry.RegisterPopupNavigationService();
        }

        /// <summary>
        /// Five minutes (300 seconds).
        /// </summary>
        static TimeSpan _tokenRefreshInterval = TimeSpan.FromSeconds(300);

        static async void RefreshTokens()
        {
            await AccountService.UpdateAccountTokenAsync();
            // Looks up the account only when a user name is stored and at least one of given name,
            // surname or email is blank; for example, a blank email triggers a fetch that rewrites
            // all three.
            if(SecureStorageHelper.HasKey(Constants.AccountAuth.UserName) && 
                ((string.IsNullOrWhiteSpace(SecureStorageHelper.GetValueFromSecureStorage(Constants.AccountAuth.GivenName)) || 
                (string.IsNullOrWhiteSpace(SecureStorageHelper.GetValueFromSecureStorage(Constants.AccountAuth.Surname)) ||
                (string.IsNullOrWhiteSpace(SecureStorageHelper.GetValueFromSecureStorage(Constants.AccountAuth.Email)))))))
            {
                var account = await AccountService.GetAccount(SecureStorageHelper.GetValueFromSecureStorage(Constants.AccountAuth.UserName));
                // A null account leaves the stored values unchanged.
                if(account != null)
                {
                    SecureStorageHelper.SaveKeyAndValue(Constants.AccountAuth.GivenName, account.FirstName);
                    SecureStorageHelper.SaveKeyAndValue(Constants.AccountAuth.Surname, account.LastName);
                    SecureStorageHelper.SaveKeyAndValue(Constants.AccountAuth.Email, account.Email);

                    // FirstName is written only when it is blank, so an existing value is kept,
                    // whereas GivenName is always overwritten.
                    if(string.IsNullOrWhiteSpace(SecureStorageHelper.GetValueFromSecureStorage(Constants.AccountAuth.FirstName)))
                        SecureStorageHelper.SaveKeyAndValue(Constants.AccountAuth.FirstName, account.FirstName);
                }
            }
        }

        /// <summary>
        /// AppCenterService decides when GoToRootPage runs.
        /// </summary>
        static void StartResourcesManager() => AppCenterService.Init(GoToRootPage);

        static void GoToRootPage()
        {
            // Sets MainPage directly rather than going through NavigationService.
            Application.Current.MainPage = new RootSsoPage();
        }
    } 
}
