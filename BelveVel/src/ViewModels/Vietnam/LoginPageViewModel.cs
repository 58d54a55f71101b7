/*
 * Bindable state for the VND login form. It holds the ARC and password entries, a flag and an icon
 * glyph for showing the password, a checked option, and flags for old-version and fast login.
 * Every property raises change notification through SetProperty so the view updates. Seven
 * commands are declared for login, show-password, register, forget, change, fingerprint login and
 * customer actions. The constructor only passes its services to the base class and assigns none of
 * the commands, so each one starts as null.
 */
using System.Net.NetworkInformation;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;

namespace BelveVel.ViewModels.Vietnam
{
    public class LoginPageViewModel : ViewModelBase
    {
        private string arc;
        public string ARC
        {
            get { return this.arc; }
            set { this.SetProperty(ref this.arc, value); }
        }

        private string password;
        public string Password
        {
            get { return this.password; }
            set { this.SetProperty(ref this.password, value); }
        }

        /// <summary>
        /// Initial glyph text for the password visibility icon, used as is.
        /// </summary>
        private string passwordType = "\uE965";
        public string PasswordType
        {
            get { return this.passwordType; }
            set { this.SetProperty(ref this.passwordType, value); }
        }

        /// <summary>
        /// Starts true, as does Checked below; the remaining flags start false.
        /// </summary>
        private bool showPassword = true;
        public bool ShowPassword
        {
            get { return this.showPassword; }
            set { this.SetProperty(ref this.showPassword, value); }
        }

        private bool checked1 = true;
        public bool Checked
        {
            get { return this.checked1; }
            set { this.SetProperty(ref this.checked1, value); }
        }


        private bool canUseOldVersion = false;
        public bool CanUseOldVersion
        {
            get { return this.canUseOldVersion; }
            set { this.SetProperty(ref this.canUseOldVersion, value); }
        }

        private bool canFastLogin = false;
        public bool CanFastLogin
        {
            get { return this.canFastLogin; }
            set { this.SetProperty(ref this.canFastLogin, value); }
        }

        private bool oldCheck = false;
        public bool OldCheck
        {
            get { return this.oldCheck; }
            set { this.SetProperty(ref this.oldCheck, value); }
        }

        public DelegateCommand LoginCommand { get; set; }
        public DelegateCommand ShowCommand { get; set; }
        public DelegateCommand RegisterCommand { get; set; }
        public DelegateCommand ForgetCommand { get; set; }
        public DelegateCommand ChangeCommand { get; set; }
        public DelegateCommand FingLoginCommand { get; set; }
        public DelegateCommand CustomerCommand { get; set; }

        /// <summary>
        /// No properties or commands are set here beyond the field initialisers above.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
        }
    }
}
