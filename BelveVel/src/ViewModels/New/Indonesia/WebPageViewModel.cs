/*
 * Holds a URL and title for a web page view, plus a command that navigates back.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class WebPageViewModel : ViewModelBase
    {
        private string title;

        /// <summary>
        /// SetProperty takes the property name from the caller to raise change notifications.
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                this.SetProperty(ref this.title, value);
            }
        }
        private string url;

        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                this.SetProperty(ref this.url, value);
            }
        }
        public DelegateCommand CancelCommand { get; }

        public WebPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            CancelCommand = new DelegateCommand(Canceled);
            // The address is read once from AppData.ViewURL when the view model is created; later
            // changes to that value are not picked up.
            Url = AppData.ViewURL;
        }
        async void Canceled()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
