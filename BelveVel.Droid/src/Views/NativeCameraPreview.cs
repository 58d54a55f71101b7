/*
 * A view group that only records the preview sizes reported by the given camera's parameters; with
 * a null camera the list stays null.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;

namespace BelveVel.Droid.Views
{
    public class NativeCameraPreview : ViewGroup
    {
        public IList<Android.Hardware.Camera.Size> supportedPreviewSizes;

        public NativeCameraPreview(Context context, Android.Hardware.Camera camera) : base(context)
        {
            supportedPreviewSizes = camera?.GetParameters().SupportedPreviewSizes;
        }
    }
}
