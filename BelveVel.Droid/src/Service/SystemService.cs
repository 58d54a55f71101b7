/*
 * Exposes device-security actions that all go through MainActivity.Instance: checking for a secure
 * lock screen, showing the device credential screen, and setting or clearing the window's secure
 * flag to block screenshots.
 */
using BelveVel.Service;
using System.Threading.Tasks;
using Android.App;
using Java.Security;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.SystemService))]
namespace BelveVel.Droid.Service
{
    public class SystemService : ISystemService
    {
        public SystemService() { }

        public bool IsKeyguardSecure()
        {
            if (MainActivity.Instance.keyguardManager == null) return false;
            return MainActivity.Instance.keyguardManager.IsKeyguardSecure;
        }

        public Task<bool> ShowAuthenticationScreen()
        {
            // A null title and description leave the system's default text; the intent is null
            // when no secure lock is set, and that case returns false.
            var confirmIntent = MainActivity.Instance.keyguardManager.CreateConfirmDeviceCredentialIntent(null, null);
            if (confirmIntent != null)
            {
                MainActivity.Instance.StartActivityForResult(confirmIntent, 3);
            }
            else
            {
                return Task.FromResult(false);
            }
            // The task completes only when code handling request code 3 sets a result on this
            // source; each call replaces the source kept on MainActivity.
            MainActivity.Instance.TakeAuthTaskCompletionSource = new System.Threading.Tasks.TaskCompletionSource<bool>();
            return MainActivity.Instance.TakeAuthTaskCompletionSource.Task;
        }

        public void LockScreenshot()
        {
            try
            {
                // The Secure flag blocks screenshots and screen recording of this window; any
                // failure is ignored.
                MainActivity.Instance.Window.SetFlags(Android.Views.WindowManagerFlags.Secure, Android.Views.WindowManagerFlags.Secure);
            }
            catch
            {

            }
        }

        public void OpenAppSettings(string path)
        {
        }

        public void UnlockScreenshot()
        {
            try
            {
                MainActivity.Instance.Window.ClearFlags(Android.Views.WindowManagerFlags.Secure);
            }
            catch
            {

            }
        }
    }
}
