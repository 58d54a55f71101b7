/*
 * Shows a preview of one of three photos, chosen by the "type" navigation parameter (ARCFront,
 * ARCBack or ARCAndPeople), and lets the user take it again. OnNavigatedTo reads type and shows
 * the stored picture for it. A stored file name, turned into a URI, takes precedence over raw
 * bytes kept in AppData.member. Cancel captures a new photo. On iOS a camera service returns a
 * file name that is saved in the matching ...Url field. On other platforms, after a camera
 * permission check, a picture picker returns bytes that are saved in the matching ...Image field.
 * Q opens a guide link for the current type, and Ok clears the preview and moves to the
 * registration page.
 */
using Plugin.Media;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Indonesia
{
    public class PreViewPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Image. Every path in this class replaces it with a new ImageSource
        /// rather than changing the existing one.
        /// </summary>
        private ImageSource image;
        public ImageSource Image
        {
            get => image;
            set => SetProperty(ref image, value);
        }
        public DelegateCommand QCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand OkCommand { get; }


        /// <summary>
        /// Set only in OnNavigatedTo, and every command branches on it. A value other than the
        /// three known strings makes Q open nothing and makes Cancel capture nothing.
        /// </summary>
        private string type { get; set; }

        public PreViewPageViewModel(INavigationService navigationService,
                              IPageDialogService dialogService): base(navigationService, dialogService)
        {
            QCommand = new DelegateCommand(Q);
            CancelCommand = new DelegateCommand(Cancel);
            OkCommand = new DelegateCommand(Ok);
        }

        /// <summary>
        /// Opens the external guide page that matches type through Launcher. A null or unknown type
        /// falls through every branch and does nothing.
        /// </summary>
        private async void Q()
        {    
            if (type == "ARCFront")
            {
                await Launcher.OpenAsync("https://guide.example/arc-front");
            }
            else if (type == "ARCBack")
            {
                await Launcher.OpenAsync("https://guide.example/arc-back");
            }
            else if (type == "ARCAndPeople")
            {
                await Launcher.OpenAsync("https://guide.example/arc-and-people");
            }
        }

        private async void Cancel()
        {

            // Stops before any permission request or capture on devices that report no camera.
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await DisplayAlertAsync("1", "Camera Not Supported");
                return;
            }

            var azure = new AzureService();
                // On iOS the camera service is called with 1, 2 or 3, one number per type. The
                // returned name is appended to the temp image base address, and the preview loads
                // from that URI.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    try
                    {
                        if (type == "ARCFront")
                        {
                            AppData.member.ARCFrontImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(1);
                            string str = "https://images.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                            Image = ImageSource.FromUri(new System.Uri(str));
                        }
                        else if (type == "ARCBack")
                        {
                            AppData.member.ARCBackImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(2);
                            string str = "https://images.example/tempimage/" + AppData.member.ARCBackImageUrl;
                            Image = ImageSource.FromUri(new System.Uri(str));
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.member.ARCAndPeopleImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(3);
                            string str = "https://images.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                            Image = ImageSource.FromUri(new System.Uri(str));
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Any exception from the iOS capture lands here. The user is shown a
                        // message and then sent to the app's settings page through
                        // AppInfo.ShowSettingsUI.
                        await DisplayAlertAsync("1", "Anda harus menerima ijin untuk menggunakan kamera dan album foto untuk menyelesaikan pendaftaran");
                        AppInfo.ShowSettingsUI();
                    }
                }
                else
                {
                    // Requests camera permission only when it is not already granted. It then uses
                    // the status returned by the request, so a refusal leads to the alert below.
                    var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.Camera>();
                    }

                    if (status == PermissionStatus.Granted)
                    {
                        if (type == "ARCFront")
                        {
                            // The ?? keeps the previous bytes when the picker returns null, so a
                            // cancelled capture does not wipe an earlier photo.
                            AppData.member.ARCFrontImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(1) ?? AppData.member.ARCFrontImage;
                            // FromStream takes a factory, so a new MemoryStream over the stored
                            // bytes is built each time the image is loaded.
                            Image = ImageSource.FromStream(() => new MemoryStream(AppData.member.ARCFrontImage));
                        }

                        else if (type == "ARCBack")
                        {
                            AppData.member.ARCBackImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(2) ?? AppData.member.ARCBackImage;
                            Image = ImageSource.FromStream(() => new MemoryStream(AppData.member.ARCBackImage));
                        }
                        else if (type == "ARCAndPeople")
                        {
                            AppData.member.ARCAndPeopleImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(3) ?? AppData.member.ARCAndPeopleImage;
                            Image = ImageSource.FromStream(() => new MemoryStream(AppData.member.ARCAndPeopleImage));
                        }
                    }
                    else
                    {
                        // Reached when permission is still not granted after the request.
                        await DisplayAlertAsync("1", "請確認是否有授權");
                    }
                }
        }

        private async void Ok()
        {
            // Only the preview is cleared. The captured name or bytes stay in AppData.member.
            Image = null;
            await NavigationService.NavigateAsync("IDRRegisterPage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A null parameter value gives a null type, which matches no branch and leaves Image
            // unchanged.
            type = parameters["type"]?.ToString();
            if (type == "ARCFront")
            {
                // A non-empty stored name wins and return skips the byte array, so bytes are shown
                // only when no name is stored. For example, the name "a.jpg" is shown from the
                // base address plus "a.jpg".
                if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                {
                    string str = "https://images.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                    Image = ImageSource.FromUri(new System.Uri(str));
                    return;
                }

                if (AppData.member.ARCFrontImage != null)
                {
                    Image = ImageSource.FromStream(() => new MemoryStream(AppData.member.ARCFrontImage));
                }
            }
            else if (type == "ARCBack")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                {
                    string str = "https://images.example/tempimage/" + AppData.member.ARCBackImageUrl;
                    Image = ImageSource.FromUri(new System.Uri(str));
                    return;
                }

                if (AppData.member.ARCBackImage != null)
                {
                    Image = ImageSource.FromStream(() => new MemoryStream(AppData.member.ARCBackImage));
                }
            }
            else if (type == "ARCAndPeople")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                {
                    string str = "https://images.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                    Image = ImageSource.FromUri(new System.Uri(str));
                    return;
                }

                if (AppData.member.ARCAndPeopleImage != null)
                {
                    Image = ImageSource.FromStream(() => new MemoryStream(AppData.member.ARCAndPeopleImage));
                }
            }
        }
    }
}
