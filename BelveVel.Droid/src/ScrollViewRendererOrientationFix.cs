/*
 * Xamarin.Forms Android ScrollView renderer that records the display orientation when its element
 * is set. When a size change finds that the orientation has changed, and the scroll view is not
 * vertical, it adds 1 to the left padding and restores the original padding on a later main-thread
 * callback, so that Forms re-lays out the content.
 */
using Android.Content;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace BelveVel.Droid
{
    public class ScrollViewRendererOrientationFix : ScrollViewRenderer
    {
        /// <summary>
        /// Orientation at element change or at the last handled size change.
        /// </summary>
        private DisplayOrientation _lastOrientation;

        public ScrollViewRendererOrientationFix(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            _lastOrientation = DeviceDisplay.MainDisplayInfo.Orientation;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            var scrollView = Element as ScrollView;
            // Only ScrollOrientation.Vertical returns early; Horizontal, Both and Neither
            // continue.
            if (scrollView != null && scrollView.Orientation == ScrollOrientation.Vertical)
            {
                return;
            }

            // Updating the stored value first means further size changes in the same orientation
            // skip the nudge.
            if (DeviceDisplay.MainDisplayInfo.Orientation != _lastOrientation)
            {
                _lastOrientation = DeviceDisplay.MainDisplayInfo.Orientation;

                var originalPadding = scrollView.Padding;

                // Make a tiny change to make Xamarin Forms know it's dirty and update content.
                scrollView.Padding = new Thickness(originalPadding.Left + 1, originalPadding.Top, originalPadding.Right, originalPadding.Bottom);

                // Queued, so the restore runs after this call returns and the changed padding has
                // been seen.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Now change the padding back.
                    scrollView.Padding = originalPadding;
                });
            }
        }
    }
}
