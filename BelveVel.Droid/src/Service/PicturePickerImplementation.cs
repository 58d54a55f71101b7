/*
 * Starts camera capture and gallery picking on Android and returns their results as tasks. Each
 * method starts an activity for result from MainActivity.Instance. It then stores a new
 * TaskCompletionSource on MainActivity and returns that source's task, so the result comes from
 * whoever completes that shared source. Camera calls pass arc_type and a mode extra to
 * CameraActivity under TakeImageId, while picking uses PickImageId. There is one source per kind
 * on the activity, so a second request of the same kind replaces the first request's source.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Xamarin.Essentials;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using BelveVel.Service;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.PicturePickerImplementation))]
namespace BelveVel.Droid.Service
{
    public class PicturePickerImplementation : IPicturePicker, ICameraService
    {
        /// <summary>
        /// Asks for camera permission at construction if it is not yet granted. The request is not
        /// awaited, so the user's answer may come after other methods run.
        /// </summary>
        public PicturePickerImplementation()
        {
            if (ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                String[] permissions = {
                    Android.Manifest.Permission.Camera
                };
                ActivityCompat.RequestPermissions(MainActivity.Instance, permissions, 9999);
            }
        }

        /// <summary>
        /// The permission check repeats because the earlier request may have been refused.
        /// RequestPermissions returns at once, so the camera activity starts whatever the answer.
        /// </summary>
        public Task<string> GetImageByCameraStreamAsync(int arc_type)
        {
            if (ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                String[] permissions = {
                    Android.Manifest.Permission.Camera
                };
                ActivityCompat.RequestPermissions(MainActivity.Instance, permissions, 9999);
            }

            var intent = new Intent(MainActivity.Instance, typeof(CameraActivity));
            intent.PutExtra("arc_type", arc_type);
            // Mode "string" pairs with TakeImageTaskCompletionSource, and mode "byte" with
            // TakeImageBytesTaskCompletionSource.
            intent.PutExtra("mode", "string");
            MainActivity.Instance.StartActivityForResult(intent, MainActivity.TakeImageId);

            // Assigning a new source replaces any pending one, so an earlier caller's task is no
            // longer reachable through this field.
            MainActivity.Instance.TakeImageTaskCompletionSource = new TaskCompletionSource<string>();
            return MainActivity.Instance.TakeImageTaskCompletionSource.Task;

        }

        /// <summary>
        /// Same flow as the string camera call, but mode "byte" means the byte-array source is set
        /// and returned.
        /// </summary>
        public Task<byte[]> GetImageBytesAsync(int arc_type)
        {
            if (ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                String[] permissions = {
                    Android.Manifest.Permission.Camera
                };
                ActivityCompat.RequestPermissions(MainActivity.Instance, permissions, 9999);
            }

            var intent = new Intent(MainActivity.Instance, typeof(CameraActivity));
            intent.PutExtra("arc_type", arc_type);
            intent.PutExtra("mode", "byte");
            MainActivity.Instance.StartActivityForResult(intent, MainActivity.TakeImageId);

            MainActivity.Instance.TakeImageBytesTaskCompletionSource = new TaskCompletionSource<byte[]>();
            return MainActivity.Instance.TakeImageBytesTaskCompletionSource.Task;

        }

        /// <summary>
        /// Behaves exactly like GetImageByCameraStreamAsync, with the same extras, request code and
        /// string source.
        /// </summary>
        public Task<string> GetImageByUploadStringAsync(int arc_type)
        {
            if (ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                String[] permissions = {
                    Android.Manifest.Permission.Camera
                };
                ActivityCompat.RequestPermissions(MainActivity.Instance, permissions, 9999);
            }

            var intent = new Intent(MainActivity.Instance, typeof(CameraActivity));
            intent.PutExtra("arc_type", arc_type);
            intent.PutExtra("mode", "string");
            MainActivity.Instance.StartActivityForResult(intent, MainActivity.TakeImageId);

            MainActivity.Instance.TakeImageTaskCompletionSource = new TaskCompletionSource<string>();
            return MainActivity.Instance.TakeImageTaskCompletionSource.Task;

        }

        /// <summary>
        /// Opens a chooser for any image type through ActionGetContent, with no permission check.
        /// The picked image arrives as a stream through PickImageTaskCompletionSource.
        /// </summary>
        public Task<Stream> GetImageStreamAsync()
        {
            Intent intent = new Intent();
            intent.SetType("image/*");
            intent.SetAction(Intent.ActionGetContent);
            MainActivity.Instance.StartActivityForResult(Intent.CreateChooser(intent, "Select Picture"), MainActivity.PickImageId);

            MainActivity.Instance.PickImageTaskCompletionSource = new TaskCompletionSource<Stream>();
            return MainActivity.Instance.PickImageTaskCompletionSource.Task;
        }

        /// <summary>
        /// This explicit implementation is reached only through an IPicturePicker reference. A call
        /// on the class itself gets the public string version.
        /// </summary>
        Task<byte[]> IPicturePicker.GetImageByCameraStreamAsync(int arc_type)
        {
			if (ContextCompat.CheckSelfPermission(MainActivity.Instance, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                String[] permissions = {
                    Android.Manifest.Permission.Camera
                };
                ActivityCompat.RequestPermissions(MainActivity.Instance, permissions, 9999);
            }

            var intent = new Intent(MainActivity.Instance, typeof(CameraActivity));
            intent.PutExtra("arc_type", arc_type);
            intent.PutExtra("mode", "byte");
            MainActivity.Instance.StartActivityForResult(intent, MainActivity.TakeImageId);

            MainActivity.Instance.TakeImageBytesTaskCompletionSource = new TaskCompletionSource<byte[]>();
            return MainActivity.Instance.TakeImageBytesTaskCompletionSource.Task;

        }

        /// <summary>
        /// Exposes the string task as a plain Task, so callers of this member see completion but
        /// not the value.
        /// </summary>
        Task ICameraService.TakePhotoAsync(int type) => GetImageByCameraStreamAsync(type);
        Task<byte[]> ICameraService.TakePhoto2Async(int type) => GetImageBytesAsync(type);
        Task<string> ICameraService.TakePhoto3Async(int type) => GetImageByUploadStringAsync(type);
    }
}
