// Stand-in for the Google Play services, Firebase, Play Core review and Install Referrer bindings: a phone with Play services, offline.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Task = Android.Gms.Tasks.Task;

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result) => Result = result;

        public bool IsComplete => true;
        public bool IsSuccessful => true;
        public Java.Lang.Object Result { get; }

        /// <summary>
        /// The listener runs at once, on the calling thread, with a result that is always
        /// successful; the real Task calls its success listeners later, on the main thread.
        /// </summary>
        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            listener.OnSuccess(Result);
            return this;
        }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Task task) => System.Threading.Tasks.Task.FromResult(task.Result).GetAwaiter();
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// The context is ignored and Success is always returned, where the real call checks the
        /// device's Play services.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => errorCode == 1 || errorCode == 2 || errorCode == 3 || errorCode == 9;
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : $"UNKNOWN_ERROR_CODE({errorCode})";
    }
}

namespace Firebase
{
    public sealed class FirebaseApp : Java.Lang.Object
    {
        static readonly FirebaseApp app = new FirebaseApp();

        public static FirebaseApp InitializeApp(Context context) => app;
    }
}

namespace Firebase.Installations
{
    public sealed class InstallationTokenResult : Java.Lang.Object
    {
        internal InstallationTokenResult(string token) => Token = token;

        public string Token { get; }
    }

    public sealed class FirebaseInstallations : Java.Lang.Object
    {
        string token;

        public static FirebaseInstallations Instance { get; } = new FirebaseInstallations();

        public Task GetToken(bool forceRefresh)
        {
            lock (this)
            {
                // The token is a GUID made on the device, with no network call, where the real
                // call gets its token from the Firebase servers.
                if (forceRefresh || token == null)
                    token = Guid.NewGuid().ToString();
                return new Task(new InstallationTokenResult(token));
            }
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        /// <summary>
        /// The same holds for this token: a local GUID, not a registration token issued by
        /// Firebase.
        /// </summary>
        string token = Guid.NewGuid().ToString();

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Task GetToken() => new Task(token);

        // Play services' side: a push, or a new token, starts the app's service declared for MESSAGING_EVENT.
        public static void Deliver(RemoteMessage message) => AppService().OnMessageReceived(message);

        public void RefreshToken() => AppService().OnNewToken(token = Guid.NewGuid().ToString());

        static FirebaseMessagingService AppService() =>
            (FirebaseMessagingService)Activator.CreateInstance(Context.Components(typeof(FirebaseMessagingService), "com.google.firebase.MESSAGING_EVENT").First());
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(Bundle bundle)
        {
            Data = bundle.KeySet().Where(k => !k.StartsWith("google.") && !k.StartsWith("gcm.") && k != "from" && k != "message_type" && k != "collapse_key")
                .ToDictionary(k => k, k => bundle.Get(k)?.ToString());
            string N(string key) => bundle.GetString("gcm.n." + key) ?? bundle.GetString("gcm.notification." + key);
            if (N("title") != null || N("body") != null)
                notification = new Notification { Title = N("title"), Body = N("body") };
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public sealed class Notification : Java.Lang.Object
        {
            public string Title { get; internal set; }
            public string Body { get; internal set; }
        }
    }
}

namespace Firebase.DynamicLinks
{
    public sealed class PendingDynamicLinkData : Java.Lang.Object
    {
        internal PendingDynamicLinkData(Android.Net.Uri link) => Link = link;

        public Android.Net.Uri Link { get; }
    }

    public sealed class FirebaseDynamicLinks : Java.Lang.Object
    {
        public static FirebaseDynamicLinks Instance { get; } = new FirebaseDynamicLinks();

        public Task GetDynamicLink(Intent intent)
        {
            var link = intent?.Data?.GetQueryParameter("link");
            return new Task(link == null ? null : new PendingDynamicLinkData(Android.Net.Uri.Parse(link)));
        }
    }
}

namespace Com.Google.Android.Play.Core.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task p0);
    }

    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result) => Result = result;

        public bool IsComplete => true;
        public bool IsSuccessful => true;
        public Java.Lang.Object Result { get; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            listener.OnComplete(this);
            return this;
        }
    }
}

namespace Com.Google.Android.Play.Core.Review
{
    using Com.Google.Android.Play.Core.Tasks;

    public sealed class ReviewInfo : Java.Lang.Object { }

    public interface IReviewManager
    {
        Task RequestReviewFlow();
        Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
    }

    public static class ReviewManagerFactory
    {
        public static IReviewManager Create(Context context) => new ReviewManager();

        sealed class ReviewManager : Java.Lang.Object, IReviewManager
        {
            public Task RequestReviewFlow() => new Task(new ReviewInfo());

            /// <summary>
            /// Only a log line is written and no dialog appears; the real flow may show the in-app
            /// review dialog over the activity.
            /// </summary>
            public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
            {
                Log.Info("PlayCore", "in-app review flow shown");
                return new Task(null);
            }
        }
    }
}

namespace Com.Android.Installreferrer.Api
{
    public interface IInstallReferrerStateListener
    {
        void OnInstallReferrerServiceDisconnected();
        void OnInstallReferrerSetupFinished(int p0);
    }

    public sealed class ReferrerDetails : Java.Lang.Object
    {
        public string InstallReferrer { get; internal set; }
    }

    public class InstallReferrerClient : Java.Lang.Object
    {
        public static Builder NewBuilder(Context context) => new Builder();

        public bool IsReady => false;
        public ReferrerDetails InstallReferrer => throw new Java.Lang.RuntimeException("IllegalStateException: Service not connected. Please start a connection before using the service.");

        /// <summary>
        /// The listener is always told FeatureNotSupported, at once and on the calling thread; the
        /// real client binds to the Play Store service and reports the setup result asynchronously.
        /// </summary>
        public void StartConnection(IInstallReferrerStateListener listener) => listener.OnInstallReferrerSetupFinished(InstallReferrerResponse.FeatureNotSupported);
        public void EndConnection() { }

        public static class InstallReferrerResponse
        {
            public const int ServiceDisconnected = -1;
            public const int Ok = 0;
            public const int ServiceUnavailable = 1;
            public const int FeatureNotSupported = 2;
            public const int DeveloperError = 3;
            public const int PermissionError = 4;
        }

        public sealed class Builder : Java.Lang.Object
        {
            public InstallReferrerClient Build() => new InstallReferrerClient();
        }
    }
}
