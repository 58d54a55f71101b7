/*
 * Shows a web page with a bindable address: it starts from AppData.ViewURL, OnNavigatingTo may
 * replace it, and Cancel goes back one page.
 */
using System;
using BelveVel.Models;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Service;
using Xamarin.Forms.Xaml;

namespace BelveVel.ViewModels
{
    public class WebPageViewModel : ViewModelBase
    {
        #region

        private string url;
        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }

        private int height;
        public int Height
        {
            get { return height; }
            set { SetProperty(ref height, value); }
        }

        /// <summary>
        /// A plain auto-property without change notification, set once in the constructor: false
        /// while AppData.isPreRegister is true, otherwise true.
        /// </summary>
        public bool isShowClose { get; set; }
        #endregion
        public WebPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            CancelCommand = new DelegateCommand(Canceled);
            // Starts from AppData.ViewURL; OnNavigatingTo replaces it with the "url" parameter
            // when one is passed.
            Url = AppData.ViewURL;
            // The height is fixed at 1000, and nothing in this class changes it.
            Height = 1000;
            if (AppData.isPreRegister)
            {
                isShowClose = false;               
            }
            else
            {
                isShowClose = true;
            }
        }

        private async void Canceled()
        {
            await NavigationService.GoBackAsync();
        }

        public override void OnNavigatingTo(INavigationParameters parameters)
        {
            base.OnNavigatingTo(parameters);

            // The ?? keeps the current Url when the parameter is missing or null, so navigating
            // with no "url" still shows AppData.ViewURL.
            Url = parameters["url"]?.ToString() ?? Url;
        }

        public DelegateCommand CancelCommand { get; }
    }
}
