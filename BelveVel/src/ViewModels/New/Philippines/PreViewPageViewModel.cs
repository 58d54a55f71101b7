/*
 * Previews one of three identity-card photos held in AppData.member and lets the user retake it.
 * OnNavigatedTo reads the "type" parameter ("ARCFront", "ARCBack" or "ARCAndPeople") and shows the
 * stored photo for that slot, preferring an uploaded image name over raw bytes. Cancel retakes the
 * photo: on iOS the camera service returns a file name that is shown from remote storage, and
 * elsewhere the picture picker returns bytes that are shown from memory. Q opens a help page on
 * taking photos, and Ok clears the preview and moves on to PHPRegisterPage.
 */
using Acr.UserDialogs;
using Plugin.Media;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.Views.New.Philippines;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Philippines
{
    public class PreViewPageViewModel : ViewModelBase
    {
        ImageSource image;
        public ImageSource Image
        {
            get { return image; }
            set { SetProperty(ref image, value); }
        }

        public DelegateCommand QCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand OkCommand { get; }

        /// <summary>
        /// The slot key set from navigation; every command branches on it, and any other value
        /// leaves the image and the stored photos untouched.
        /// </summary>
        string type
        {
            get;
            set;
        }

        public PreViewPageViewModel(INavigationService navigationService,
    IPageDialogService dialogService) : base(navigationService,dialogService)
        {
            QCommand = new DelegateCommand(Q);
            CancelCommand = new DelegateCommand(Cancel);
            OkCommand = new DelegateCommand(Ok);

        }

        /// <summary>
        /// All three known slots open the same help page; any other type opens nothing.
        /// </summary>
        private async void Q() {
            if (type == "ARCFront")
            {
                await Xamarin.Essentials.Launcher.OpenAsync("https://help-ph.example/how-to-take-a-correct-photo");
            }
            else if (type == "ARCBack") {
                await Xamarin.Essentials.Launcher.OpenAsync("https://help-ph.example/how-to-take-a-correct-photo");

            }
            else if (type == "ARCAndPeople") {
                await Xamarin.Essentials.Launcher.OpenAsync("https://help-ph.example/how-to-take-a-correct-photo");

            }
        }
        private async void Cancel()
        {
            // This check runs before any platform branch, so on a device without a camera the user
            // sees an alert and nothing else runs.
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await DisplayAlertAsync("1", "Camera Not Supported");
                return;
            }
            if (Device.RuntimePlatform == "iOS")
            {
                try
                {
                    AzureService azure = new AzureService();
                    if (type == "ARCFront")
                    {
                        // The slots pass 1, 2 and 3 respectively. The returned name is stored in
                        // the member's ImageUrl field for that slot and appended to the storage
                        // path to form the URI, so a name n gives ".../tempimage/n".
                        AppData.member.ARCFrontImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(1);
                        string Url = "https://banner-storage.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                        Image = ImageSource.FromUri(new System.Uri(Url));
                    }
                    else if (type == "ARCBack")
                    {

                        AppData.member.ARCBackImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(2);
                        string Url = "https://banner-storage.example/tempimage/" + AppData.member.ARCBackImageUrl;
                        Image = ImageSource.FromUri(new System.Uri(Url));
                    }
                    else if (type == "ARCAndPeople")
                    {

                        AppData.member.ARCAndPeopleImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(3);
                        string Url = "https://banner-storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                        Image = ImageSource.FromUri(new System.Uri(Url));
                    }
                }
                catch (Exception ex)
                {
                    await DisplayAlertAsync("1", "You have to allow this APP to access the camera and photo album in order to complete the registration.");
                    AppInfo.ShowSettingsUI();
                }
            }
            else {
                // Non-iOS platforms check the camera permission and request it only when it is not
                // already granted.
                var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (cameraStatus != PermissionStatus.Granted)
                {
                    cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                }
                if (cameraStatus == PermissionStatus.Granted)
                {
                  
				if (type == "ARCFront")
                    {
                        // If the picker returns null, the ?? keeps the earlier bytes, so the
                        // preview keeps the previous photo.
                        AppData.member.ARCFrontImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(1) ?? AppData.member.ARCFrontImage;

                        // The factory builds a new MemoryStream over the byte array on every call,
                        // so the image can be loaded more than once. It reads the AppData array
                        // when the image loads, not when it is assigned.
                        Image = ImageSource.FromStream(() =>
                        {
                            return (new MemoryStream(AppData.member.ARCFrontImage));
                        });
                    }
                    else if (type == "ARCBack")
                    {
                        AppData.member.ARCBackImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(2) ?? AppData.member.ARCBackImage;

                        Image = ImageSource.FromStream(() =>
                        {
                            return (new MemoryStream(AppData.member.ARCBackImage));
                        });
                    }
                    else if (type == "ARCAndPeople")
                    {
                        AppData.member.ARCAndPeopleImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(3) ?? AppData.member.ARCAndPeopleImage;

                        Image = ImageSource.FromStream(() =>
                        {
                            return (new MemoryStream(AppData.member.ARCAndPeopleImage));
                        });
                    }
                }
                else {
                    // Shown when permission is still not granted after the request.
                    await DisplayAlertAsync("1", "請確認是否有授權");
                }
            }
        }

        private async void Ok() {
            // The preview is cleared before navigating; the captured data itself stays in
            // AppData.member.
            Image = null;
            await NavigationService.NavigateAsync("PHPRegisterPage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            type = parameters["type"]?.ToString();

            // For each slot, a non-empty uploaded name wins over stored bytes; if neither is
            // present, Image keeps whatever it already held.
            if (type == "ARCFront")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                {
                    string Url = "https://banner-storage.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                    Image = ImageSource.FromUri(new System.Uri(Url));

                }
                else if (AppData.member.ARCFrontImage != null)
                {
                    Image = ImageSource.FromStream(() =>
                    {
                        return (new MemoryStream(AppData.member.ARCFrontImage));
                    });
                }
            }
            else if (type == "ARCBack")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                {
                    string Url = "https://banner-storage.example/tempimage/" + AppData.member.ARCBackImageUrl;
                    Image = ImageSource.FromUri(new System.Uri(Url));

                }
                else if (AppData.member.ARCBackImage != null)
                {
                    Image = ImageSource.FromStream(() =>
                    {
                        return (new MemoryStream(AppData.member.ARCBackImage));
                    });
                }
            }
            else if (type == "ARCAndPeople")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                {
                    string Url = "https://banner-storage.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                    Image = ImageSource.FromUri(new System.Uri(Url));

                }
                else if (AppData.member.ARCAndPeopleImage != null)
                {
                    Image = ImageSource.FromStream(() =>
                    {
                        return (new MemoryStream(AppData.member.ARCAndPeopleImage));
                    }); ;
                }
            }
        }
    }
}
