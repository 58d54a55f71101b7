/*
 * Shows a web page whose address is read once from AppData.ViewURL when the view model is created.
 * Cancel pops back to the previous page.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class WebPageViewModel : ViewModelBase
    {
        /// <summary>
        /// This Title hides the one inherited from ViewModelBase, so bindings to Title on this view
        /// model use this field.
        /// </summary>
        private string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        private string url;
        public string Url
        {
            get { return url; }
            set { SetProperty(ref url, value); }
        }
        public DelegateCommand CancelCommand { get; }

        public WebPageViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            CancelCommand = new DelegateCommand(Canceled);
            
            // Unlike BarcodePageViewModel, this constructor reads ViewURL without clearing it.
            Url = AppData.ViewURL;
        }
        private async void Canceled()
        {
            await this.NavigationService.GoBackAsync();
        }

    }
}
