/*
 * Returns the camera permission status, asking the user only when needed.
 */
using Xamarin.Essentials;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class PermissionHelper
    {
        //檢查取相機權限
        public static async Task<PermissionStatus> CheckAndRequestCameraPermission()
        {

            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

            // Granted returns at once; an iOS denial is also returned as is, since iOS will not
            // show the system prompt again after a denial.
            if (status == PermissionStatus.Granted)
            {
                return status;
            }

            //ios
            if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
            {
                return status;
            }

            // Every other status leads to a prompt, and the user's answer is returned.
            status = await Permissions.RequestAsync<Permissions.Camera>();
            return status;
        }

    }

}
