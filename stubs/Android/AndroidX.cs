// Stand-in for the AndroidX bindings (AppCompat, Core): compat activity, notifications and run-time permissions.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Unlike AndroidX, which shows the system prompt and reports the user's answer later, this
        /// stub at once records every requested permission as granted. It then calls
        /// OnRequestPermissionsResult synchronously with every result set to Granted.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            lock (Context.Granted)
                Context.Granted.UnionWith(permissions);
            activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
        }
    }

    public static class NotificationCompat
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context, string channelId) => n.ChannelId = channelId;

            public Builder SetContentTitle(string title) => Put(Notification.ExtraTitle, title);
            public Builder SetContentText(string text) => Put(Notification.ExtraText, text);
            public Builder SetShowWhen(bool show) => Put(Notification.ExtraShowWhen, show);

            public Builder SetSmallIcon(int icon)
            {
                n.Icon = icon;
                return this;
            }

            public Builder SetAutoCancel(bool autoCancel)
            {
                n.Flags = autoCancel ? n.Flags | NotificationFlags.AutoCancel : n.Flags & ~NotificationFlags.AutoCancel;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                n.ContentIntent = intent;
                return this;
            }

            public Builder SetChannelId(string channelId)
            {
                n.ChannelId = channelId;
                return this;
            }

            public Notification Build() => n;

            Builder Put(string key, object value)
            {
                n.Extras.Put(key, value);
                return this;
            }
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;

        NotificationManagerCompat(NotificationManager manager) => this.manager = manager;

        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat(NotificationManager.FromContext(context));

        public bool AreNotificationsEnabled() => manager.AreNotificationsEnabled();
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            lock (Context.Granted)
                return Context.Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}
