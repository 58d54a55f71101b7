/*
 * Backs a popup that shows an image picked by the current language and closes itself when OK is
 * pressed.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using System;

namespace BelveVel.ViewModels
{
    public class CustomPopupViewModel : ViewModelBase
    {
        private string image;
        public string Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }

        public DelegateCommand OkCommand { get; }
        public CustomPopupViewModel(INavigationService navigationService, IPageDialogService dialogService) : base(navigationService, dialogService)
        {
            OkCommand = new DelegateCommand(Ok);
            // The image name is "self" followed by AppData.Language. It is read once here, so a
            // later language change does not update this instance.
            Image = "self" + AppData.Language;
        }

        private async void Ok()
        {
            await NavigationService.GoBackAsync();
        }
    }
}
