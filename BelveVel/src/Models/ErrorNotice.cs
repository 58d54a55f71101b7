/*
 * Shows an error alert and, when AppData.CustNotice is nonzero, offers to report it to customer
 * service. On acceptance it captures a PNG screenshot, uploads it as base64, sends the translated
 * error text with device details, then opens the chat page. Notice keys the uploads by login
 * token, and Notice_Guest keys them by device id and opens the guest chat. Both store the passed
 * dialog and navigation services in static properties first, because the DisplayAlertAsync helpers
 * read DialogService from that shared state. Calling a helper before either Notice runs finds
 * DialogService unset. All dialog text goes through Language.GetString.
 */
using Prism.Navigation;
using Prism.Services;
using BelveVel.Service;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BelveVel.Models
{
    public class ErrorNotice
    {
        protected static INavigationService NavigationService { get; private set; }

        protected static IPageDialogService DialogService { get; private set; }

        public static async Task Notice(IPageDialogService dialogService, string messageType, string errorMessage, INavigationService navigationService)
        {
            DialogService = dialogService;
            NavigationService = navigationService;

            if (AppData.CustNotice == 0)
            {
                await DisplayAlertAsync(messageType, errorMessage);
            }
            else
            {
                // The button captions are passed as lookup keys and translated inside the helper.
                var selection = await DisplayAlertAsync(messageType, errorMessage, "279", "129");

                // True when the first button was chosen.
                if (selection)
                {
                    var customerService = new CustomerService();
                    var byteArray = await CaptureScreenshot();
                    
                    var screenshot = Convert.ToBase64String(byteArray);
                    await customerService.SendImage(AppData.LoginToken, screenshot);

                    var sb = new StringBuilder();
                    // The helper translated only its own parameter copy, so the caller's
                    // errorMessage is still the raw key and is translated again here.
                    errorMessage = Models.Language.GetString(errorMessage);
                    sb.Append($"{errorMessage}");
                    // Builds "message/manufacturer/model/platform version", e.g. text, then a
                    // slash before each of the next three fields and a space before the OS
                    // version.
                    sb.Append($"/{DeviceInfo.Manufacturer}");
                    sb.Append($"/{DeviceInfo.Model}");
                    sb.Append($"/{DeviceInfo.Platform}");
                    sb.Append($" {DeviceInfo.VersionString}");

                    // The screenshot is uploaded before this text, so the image arrives in the
                    // chat first.
                    await customerService.SendMessageByError(AppData.LoginToken, sb.ToString());

                    await NavigationService.NavigateAsync("CustomerChatPage");
                }
            }
        }

        public async static Task<byte[]> CaptureScreenshot()
        {
            var screenshot = await Screenshot.CaptureAsync();
            var stream = await screenshot.OpenReadAsync(ScreenshotFormat.Png);
            // The buffer is sized to the full stream length and filled by a single Read call.
            var bytes = new byte[stream.Length];
            stream.Read(bytes, 0, bytes.Length);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            return bytes;
        }

        public static Task DisplayAlertAsync(string title, string message)
        {

            title = Models.Language.GetString(title);
            message = Models.Language.GetString(message);
            // Only one button, whose caption "Ok" is not translated.
            return DialogService.DisplayAlertAsync(title, message, "Ok");
        }

        /// <summary>
        /// Resolves to true when the user picks the yes button.
        /// </summary>
        public static Task<bool> DisplayAlertAsync(string title, string message, string yes, string no)
        {
            title = Models.Language.GetString(title);
            message = Models.Language.GetString(message);
            yes = Models.Language.GetString(yes);
            no = Models.Language.GetString(no);
            return DialogService.DisplayAlertAsync(title, message, yes, no);
        }



        public static async Task Notice_Guest(IPageDialogService dialogService, string messageType, string errorMessage, INavigationService navigationService)
        {
            DialogService = dialogService;
            NavigationService = navigationService;

            if (AppData.CustNotice == 0)
            {
                await DisplayAlertAsync(messageType, errorMessage);
            }
            else
            {
                var selection = await DisplayAlertAsync(messageType, errorMessage, "279", "129");

                if (selection)
                {
                    var customerService = new CustomerService();
                    var byteArray = await CaptureScreenshot();

                    var screenshot = Convert.ToBase64String(byteArray);
                    await customerService.SendImageGuest(AppData.DeviceID, screenshot);

                    var sb = new StringBuilder();
                    errorMessage = Models.Language.GetString(errorMessage);
                    sb.Append($"{errorMessage}");
                    sb.Append($"/{DeviceInfo.Manufacturer}");
                    sb.Append($"/{DeviceInfo.Model}");
                    sb.Append($"/{DeviceInfo.Platform}");
                    sb.Append($" {DeviceInfo.VersionString}");

                    await customerService.SendMessageByErrorGuest(AppData.DeviceID, sb.ToString());

                    await NavigationService.NavigateAsync("GuestChatPage");
                }
            }
        }
    }
}
