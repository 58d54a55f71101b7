/*
 * Receives Firebase Cloud Messaging messages and token refreshes. OnMessageReceived takes the
 * title and body from the notification payload, or only the body from the "message" data key. It
 * collects url, promo_id, discount_id and token (or msg_id) from the data and passes them to
 * SendLocalNotification. That method reports receipt when a token exists and posts a notification
 * that reopens MainActivity with those values as extras. OnNewToken stores the token in
 * AppData.PushCode, hands it to AppsFlyer for uninstall tracking, and registers it with the
 * backend and an Azure Notification Hub. Both async helpers run fire-and-forget and log their own
 * errors.
 */
using System;

using Android.Content;
using Android.App;
using Firebase.Messaging;
using BelveVel.Models;
using System.Threading.Tasks;
using Android.Runtime;
using BelveVel.Service;
using System.Net.Http;
using System.Net.Http.Headers;
using WindowsAzure.Messaging;
using Android.Util;
using Plugin.CurrentActivity;
using AndroidX.Core.Content;
using Android;
using Android.App.Job;
using Newtonsoft.Json.Linq;
using AndroidX.Core.App;

namespace BelveVel.Droid.Service
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        #region Implementation
        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            string body = string.Empty;
            string title = string.Empty;
            string url = string.Empty;
            string promo_id = string.Empty;
            string discount_id = string.Empty;
            string token = string.Empty;

            // With a notification payload, the title and body come from it; a data-only message
            // leaves the title empty.
            if (message.GetNotification() != null)
            {
                body = message.GetNotification().Body;
                title = message.GetNotification().Title;
            }
            else 
            {
                //此方式可以依據系統，確保推播訊息可用
                if (message.Data.ContainsKey("message"))
                    body = message.Data["message"];
            }

            if (message.Data.ContainsKey("url"))
            {
                url = message.Data["url"];
            }
            if (message.Data.ContainsKey("promo_id"))
            {
                promo_id = message.Data["promo_id"];
            }
            if (message.Data.ContainsKey("discount_id"))
            {
                discount_id = message.Data["discount_id"];
            }
            if (message.Data.ContainsKey("token"))
            {
                token = message.Data["token"];
            }
            // msg_id fills the token only when no non-empty token key was sent; for data {msg_id:
            // "7"} the token becomes "7", while {token: "a", msg_id: "7"} keeps "a".
            if (message.Data.ContainsKey("msg_id"))
            {
                string msg_id = message.Data["msg_id"];
                if (!string.IsNullOrEmpty(msg_id) && string.IsNullOrEmpty(token))
                {
                    token = msg_id;
                }
            }

            // The helper is async void, so this method returns before the notification is posted.
            SendLocalNotification(title, body, url, promo_id, discount_id, token);
        }

        public override void OnNewToken(string token)
        {
            //get pushtoken
            AppData.PushCode = token;
            //Android平台底層自動覆蓋現有的token uses the token refresh callback
            Com.Appsflyer.AppsFlyerLib.Instance.UpdateServerUninstallToken(ApplicationContext, token);

            SendRegistrationToServer(token);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Send local notification containing message.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="body">The body.</param>
        async void SendLocalNotification(string title, string body, string url, string promo_id, string discount_id, string token)
        {
            try
            {
                Data3Service d3Service = new Data3Service();
                var intent = new Intent(this, typeof(MainActivity));
                // ClearTop brings an existing MainActivity forward and closes the activities above
                // it, instead of stacking a new one on top of them.
                intent.AddFlags(ActivityFlags.ClearTop);
                intent.PutExtra("message", body);
                if (!string.IsNullOrEmpty(url))
                    intent.PutExtra("url", url);
                if (!string.IsNullOrEmpty(promo_id))
                    intent.PutExtra("promo_id", promo_id);
                if (!string.IsNullOrEmpty(discount_id))
                    intent.PutExtra("discount_id", discount_id);
                // The receipt report is awaited before the notification is built, so a slow report
                // delays the notification, and a failing one ends in the catch block with no
                // notification shown.
                if (!string.IsNullOrEmpty(token))
                {
                    intent.PutExtra("token", token);
                    // 回報app收到訊息
                    await Receive(AppData.DeviceID, 1, token);
                }
                // MessageJob marks its notifications with source 2.
                intent.PutExtra("source", 1);   //來源push

                // All notifications share request code 0, so UpdateCurrent rewrites the extras of
                // the existing PendingIntent with this message's values; OneShot lets it fire
                // once.
                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                //訊息Flag影響訊息的顯示或是隱藏
                var notificationBuilder = new NotificationCompat.Builder(this, AppConstants.NotificationChannelName)
                    .SetContentTitle(title)
                    .SetSmallIcon(Resource.Mipmap.ic_logo)
                    .SetContentText(body)
                    .SetAutoCancel(true)                    //通知可被點擊
                    .SetShowWhen(false)
                    .SetContentIntent(pendingIntent);

                // Notification channels exist from API 26, so the channel ID is set only on those
                // versions.
                if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
                {
                    notificationBuilder.SetChannelId(AppConstants.NotificationChannelName);
                }

                // Every push is posted with ID 0, so it replaces the notification still on screen
                // instead of adding another.
                var notificationManager = NotificationManager.FromContext(this);

                //parameter define push is 唯一性; >0 累加
                notificationManager.Notify(0, notificationBuilder.Build());
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(AppConstants.DebugTag, "Error sending local notification: " + e.Message);
            }
        }

        void SendMessageToMainPage(string body)
        {
        }

        // Each report creates its own Data3Service; Click sends the same device, source and token
        // that Receive does, but to MsgClick.
        private async Task Click(string device_id, int source, string token)
        {
            Data3Service d3Service = new Data3Service();
            await d3Service.MsgClick(device_id, source, token);
        }

        private async Task Receive(string device_id, int source, string token)
        {
            Data3Service d3Service = new Data3Service();
            await d3Service.MsgReceive(device_id, source, token);
        }

        /// <summary>
        /// Register device with push notification service
        /// </summary>
        /// <param name="token">new Push token </param>
        async void SendRegistrationToServer(string token)
        {
            try
            {
                Data3Service data3Service = new Data3Service();
                // The culture name, for example "en-US", is sent to the backend as the language
                // and is also used as a hub tag.
                string deFaultL = System.Globalization.CultureInfo.CurrentCulture.Name;
                var tags = new string[] { deFaultL, "default", AppData.DeviceID };

                // The backend registration runs first; if it throws, the hub registration below is
                // skipped and the error is logged.
                await data3Service.RegisterTokenAsync(AppData.DeviceID, token, deFaultL);

                //User
                NotificationHub hub = new NotificationHub(AppConstants.NotificationHubName, AppConstants.ListenConnectionString, this);
                Registration registration =  hub.Register(token,tags);
                // The PNS handle returned by the native registration is reused as the handle of
                // the template registration, which carries the same tags.
                string registrationID = registration.PNSHandle;
                TemplateRegistration TFemCDM = hub.RegisterTemplate(registrationID, "defaultTemplate", AppConstants.FCMTemplateBody, tags);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(AppConstants.DebugTag, "Error registering device: " + ex.Message);
            }
        }
        #endregion
    }

    /// <summary>
	/// Broadcast receiver listening for INSTALL_REFERRER intent.
	/// </summary>
    [BroadcastReceiver(Exported = true, Permission = Manifest.Permission.InstallPackages)]
    [IntentFilter(new string[] { "com.android.vending.INSTALL_REFERRER" })]
    // should exported = true !!
    public class ReferrerReciever : BroadcastReceiver
    {
        public ReferrerReciever()
        {
        }
        // Logs the referrer extra of the Play Store install-referrer broadcast; the Permission
        // setting accepts the broadcast only from senders holding INSTALL_PACKAGES.
        public override void OnReceive(Context context, Intent intent)
        {
            //The ApplicationInfo PackageName only works when the install referer is provided via AppsFlayer
            String referrer = intent.GetStringExtra("referrer");
            Android.Util.Log.Info("Garbevia", "referrer=" + referrer);
        }
    }
}
