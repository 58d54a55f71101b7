/*
 * Static, settable values for the Android project: a shared log tag, the notification channel and
 * hub names, a listen connection string and a JSON body template for FCM data messages.
 */
namespace BelveVel.Droid
{
    public static class AppConstants
    {
        public static string NotificationChannelName { get; set; } = "BelveVel";
        public static string DebugTag { get; set; } = "BelveVel";
        public static string NotificationHubName { get; set; } = "BelveVel";
        public static string ListenConnectionString { get; set; } = "";
        public static string FCMTemplateBody { get; set; } = "{\"data\":{\"message\":\"$(messageParam)\"}}";
    }

    public enum Languages
    {
        indonesian = 1,
        vietnamese = 2,
        english = 3
    }
}
