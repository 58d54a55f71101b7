/*
 * Backs a preview page of scanned card details: name, card number, expiry date and birthday, all
 * bindable. The two dates take their starting values from the cached member when the view model is
 * created. Next pushes the Vietnamese registration page, and Back returns to the previous page.
 */
using System;
using BelveVel.Models;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Xamarin.Forms;
using Newtonsoft.Json.Linq;

namespace BelveVel.ViewModels.Vietnam
{
    public class ARCScanPreviewPageViewModel : ViewModelBase
    {

        #region
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }

        private string arc;
        public string ARC
        {
            get { return arc; }
            set { SetProperty(ref arc, value); }
        }

        /// <summary>
        /// Field initializers read AppData.member once, at creation. With no member, expiry
        /// defaults to today and birthday to twenty years before today.
        /// </summary>
        private DateTime arcExpireDate = AppData.member == null ? DateTime.Today : AppData.member.ArcExpire;
        public DateTime ArcExpireDate
        {
            get { return arcExpireDate; }
            set { SetProperty(ref arcExpireDate, value); }
        }

        private DateTime birthday = AppData.member == null ? DateTime.Today.AddYears(-20) : AppData.member.BirthDay;
        public DateTime Birthday
        {
            get { return birthday; }
            set { SetProperty(ref birthday, value); }
        }
        private string dateFormat;
        public string DateFormat
        {
            get { return dateFormat; }
            set { SetProperty(ref dateFormat, value); }
        }
        #endregion

        public ARCScanPreviewPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            NextCommand = new DelegateCommand(Next);
            BackCommand = new DelegateCommand(Back);
            // The date pattern shows year, month and day separated by slashes.
            DateFormat = "yyyy/MM/dd";
        }

        private async void Back()
        {
            await NavigationService.GoBackAsync();
        }

        private async void Next()
        {
            // This relative path pushes VNDRegisterPage onto the current stack rather than
            // replacing it.
            await NavigationService.NavigateAsync("VNDRegisterPage");
        }

        public DelegateCommand NextCommand { get; }
        public DelegateCommand BackCommand { get; }
    }
}
