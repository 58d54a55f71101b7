/*
 * Tells shared code, through the Forms dependency service, whether notifications are enabled for
 * the app; the answer is read from NotificationManagerCompat with the application context, so no
 * activity is needed.
 */
using Android.App;
using Android.Content;

using BelveVel.Droid.Service;
using BelveVel.Service;

using AndroidX.Core.App;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.NotificationsInterface))]
namespace BelveVel.Droid.Service
{
    public class NotificationsInterface : INotificationsInterface
    {
        public bool registeredForNotifications()
        {
            NotificationManagerCompat notificationManager = NotificationManagerCompat.From(Android.App.Application.Context);
            bool enabled = notificationManager.AreNotificationsEnabled();

            return enabled;
        }
    }
}
