/*
 * Exposes three commands that each resolve ICameraService through the Xamarin.Forms
 * DependencyService when tapped and call TakePhotoAsync on it. The commands differ only in the
 * number they pass, 1, 2 or 3.
 */
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Service;
using System;
using Xamarin.Forms;

namespace BelveVel.ViewModels
{
    public class CameraPageViewModel : ViewModelBase
    {
        public DelegateCommand take1Command { get; }
        public DelegateCommand take2Command { get; }
        public DelegateCommand take3Command { get; }

        public CameraPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            take1Command = new DelegateCommand(Take1);
            take2Command = new DelegateCommand(Take2);
            take3Command = new DelegateCommand(Take3);
        }

        /// <summary>
        /// The service is looked up again on every tap rather than stored in a field.
        /// </summary>
        private async void Take1()
        {
            var photoService = DependencyService.Get<ICameraService>();
            await photoService.TakePhotoAsync(1);
        }
        private async void Take2()
        {
            var photoService = DependencyService.Get<ICameraService>();
            await photoService.TakePhotoAsync(2);
        }
        private async void Take3()
        {
            var photoService = DependencyService.Get<ICameraService>();
            await photoService.TakePhotoAsync(3);
        }
    }
}
