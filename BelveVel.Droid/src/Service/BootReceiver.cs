/*
 * Declares a non-exported receiver for normal, locked and quick-boot completion broadcasts;
 * because it is direct-boot aware it can receive them before the user unlocks, and it takes no
 * action.
 */
using Android.App;
using Android.Content;
using Android.Util;

namespace BelveVel.Droid.Service
{
    [BroadcastReceiver(DirectBootAware = true, Enabled = true, Exported = false)]
    [IntentFilter(new[] { Intent.ActionBootCompleted, Intent.ActionLockedBootCompleted, "android.intent.action.QUICKBOOT_POWERON" })]
    public class BootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
        }
    }
}
