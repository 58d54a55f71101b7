/*
 * Previews one of three residence-card photos used in registration: front, back, or card held with
 * the person. The navigation parameter "type" chooses which slot of AppData.member is used. Cancel
 * retakes the photo for that slot. On iOS the photo is stored as an uploaded image name and shown
 * from a remote URL. On other platforms it is kept as raw bytes and shown from a stream. Ok clears
 * the preview and moves on to the registration page, which reads the same AppData.member fields.
 */
using System;
using System.IO;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using BelveVel.Models;
using BelveVel.Service;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelveVel.ViewModels.New.Vietnam
{
    public class PreViewPageViewModel : ViewModelBase
    {
        private ImageSource image;

        public ImageSource Image { get => image; set => SetProperty(ref image, value); }
        public DelegateCommand QCommand { get; }
        public DelegateCommand CancelCommand { get; }
        public DelegateCommand OkCommand { get; }

        /// <summary>
        /// Holds "ARCFront", "ARCBack" or "ARCAndPeople". Any other value makes every type-based
        /// method do nothing.
        /// </summary>
        private string type { get; set; }
        public PreViewPageViewModel(INavigationService navigationService, IPageDialogService dialogService)
            : base(navigationService, dialogService)
        {
            QCommand = new DelegateCommand(Q);
            CancelCommand = new DelegateCommand(Cancel);
            OkCommand = new DelegateCommand(Ok);
        }
        /// <summary>
        /// Opens the external help link that matches the photo being previewed, using the system
        /// launcher.
        /// </summary>
        private async void Q()
        {
            if (type == "ARCFront")
            {
                await Launcher.OpenAsync("https://bit.ly/34yo981");
            }
            else if (type == "ARCBack")
            {
                await Launcher.OpenAsync("https://bit.ly/34wliwt");
            }
            else if (type == "ARCAndPeople")
            {
                await Launcher.OpenAsync("https://bit.ly/30G4AcW");
            }
        }
        private async void Cancel()
        {
            // The availability check runs before any platform branch, so neither path tries to
            // take a photo when no camera is available.
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await DisplayAlertAsync("1", "Camera Not Supported");
                return;
            }

            // The iOS and non-iOS paths fill different fields, a name on iOS and bytes elsewhere,
            // so the preview source differs by platform.
            if (Device.RuntimePlatform == "iOS")
            {
                try
                {
                    AzureService azureService = new AzureService();
                    if (type == "ARCFront")
                    {
                        // The number passed to the camera service selects the slot: 1 is front, 2
                        // is back and 3 is card with person. The returned name is appended to the
                        // temporary image base URL for display.
                        AppData.member.ARCFrontImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(1);
                        string url = "https://images.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                        Image = ImageSource.FromUri(new Uri(url));
                    }
                    else if (type == "ARCBack")
                    {
                        AppData.member.ARCBackImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(2);
                        string url = "https://images.example/tempimage/" + AppData.member.ARCBackImageUrl;
                        Image = ImageSource.FromUri(new Uri(url));
                    }
                    else if (type == "ARCAndPeople")
                    {
                        AppData.member.ARCAndPeopleImageUrl = await DependencyService.Get<ICameraService>().TakePhoto3Async(3);
                        string url = "https://images.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                        Image = ImageSource.FromUri(new Uri(url));
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the camera or URI step is treated as a permission
                    // problem: the user is alerted and the app settings screen is opened.
                    await DisplayAlertAsync("1", "Xin vui lòng ủy quyền cho Qpay Truy cập Máy ảnh của bạn, mới có thể hoàn thành quá trình đăng ký");
                    AppInfo.ShowSettingsUI();
                }

            }
            else
            {
                // The user is asked only when permission is not already granted; the status is
                // then checked again before the camera is used.
                var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (cameraStatus != PermissionStatus.Granted)
                {
                    cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                }
                if (cameraStatus == PermissionStatus.Granted)
                {
                    AzureService azureService = new AzureService();
                    if (type == "ARCFront")
                    {
                        // If the picker returns null, the previously stored bytes are kept, so the
                        // earlier photo stays in place.
                        AppData.member.ARCFrontImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(1) ?? AppData.member.ARCFrontImage;
                        // The factory creates a new MemoryStream each time it runs, so the image
                        // can be read again without reusing a consumed stream.
                        Image = ImageSource.FromStream((() => { return new MemoryStream(AppData.member.ARCFrontImage); }));
                    }
                    else if (type == "ARCBack")
                    {
                        AppData.member.ARCBackImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(2) ?? AppData.member.ARCBackImage;
                        Image = ImageSource.FromStream((() => { return new MemoryStream(AppData.member.ARCBackImage); }));
                    }
                    else if (type == "ARCAndPeople")
                    {
                        AppData.member.ARCAndPeopleImage = await DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(3) ?? AppData.member.ARCAndPeopleImage;
                        Image = ImageSource.FromStream((() => { return new MemoryStream(AppData.member.ARCAndPeopleImage); }));
                    }
                }
                else
                {
                    await DisplayAlertAsync("1", "請確認是否有授權");
                }
            }

        }
        private async void Ok()
        {
            // Clearing the preview before leaving means a stale image is not shown when this view
            // model is displayed again.
            Image = null;
            await NavigationService.NavigateAsync("VNDRegisterPage");
        }
        /// <summary>
        /// For the chosen slot, an uploaded image name takes priority over local bytes. If the slot
        /// has neither, Image keeps its current value.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            type = parameters["type"]?.ToString();
            if (type == "ARCFront")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCFrontImageUrl))
                {
                    string url = "https://images.example/tempimage/" + AppData.member.ARCFrontImageUrl;
                    Image = ImageSource.FromUri(new Uri(url));
                    return;
                }
                else if (AppData.member.ARCFrontImage != null)
                {

                    Image = ImageSource.FromStream((() => { return new MemoryStream(AppData.member.ARCFrontImage); }));
                    return;
                }
            }
            else if (type == "ARCBack")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCBackImageUrl))
                {
                    string url = "https://images.example/tempimage/" + AppData.member.ARCBackImageUrl;
                    Image = ImageSource.FromUri(new Uri(url));
                    return;
                }
                else if (AppData.member.ARCBackImage != null)
                {
                    Image = ImageSource.FromStream((() => { return new MemoryStream(AppData.member.ARCBackImage); }));
                    return;
                }
            }
            else if (type == "ARCAndPeople")
            {
                if (!string.IsNullOrEmpty(AppData.member.ARCAndPeopleImageUrl))
                {
                    string url = "https://images.example/tempimage/" + AppData.member.ARCAndPeopleImageUrl;
                    Image = ImageSource.FromUri(new Uri(url));
                    return;

                }
                else if (AppData.member.ARCAndPeopleImage != null)
                {
                    Image = ImageSource.FromStream((() => { return new MemoryStream(AppData.member.ARCAndPeopleImage); }));
                }

            }
        }
    }
}
