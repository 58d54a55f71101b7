// Stand-in for the Facebook, AppsFlyer, Azure Notification Hubs, AndHUD and Xamarin.Essentials (Android Platform) bindings: records, nothing leaves the machine.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Util;

namespace Xamarin.Facebook
{
    public static class FacebookSdk
    {
        public static void SdkInitialize(Context applicationContext) { }
    }

    public class FacebookException : Java.Lang.RuntimeException
    {
        public FacebookException(string message) : base(message) { }
    }

    public interface IFacebookCallback
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager
    {
        bool OnActivityResult(int requestCode, int resultCode, Intent data);
    }

    public static class CallbackManagerFactory
    {
        public static ICallbackManager Create() => new CallbackManager();

        // Results of the Facebook activities go to the callback registered for their request code.
        internal sealed class CallbackManager : Java.Lang.Object, ICallbackManager
        {
            internal readonly Dictionary<int, IFacebookCallback> Callbacks = new Dictionary<int, IFacebookCallback>();

            public bool OnActivityResult(int requestCode, int resultCode, Intent data)
            {
                if (!Callbacks.TryGetValue(requestCode, out var c)) return false;
                if (resultCode == (int)Result.Ok) c.OnSuccess(new Share.SharerResult { PostId = data?.GetStringExtra("com.facebook.platform.extra.POST_ID") });
                else c.OnCancel();
                return true;
            }
        }
    }

    public sealed class AccessToken : Java.Lang.Object
    {
        /// <summary>
        /// Always null in this stub; Facebook's SDK returns the current session's token when a user
        /// is logged in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; }
        public ICollection<string> Permissions { get; } = new List<string>();
    }

    public sealed class Profile : Java.Lang.Object
    {
        public static Profile CurrentProfile { get; }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public static class AppEventsLogger
    {
        public static void ActivateApp(Context context) { }
        public static void DeactivateApp(Context context) { }
    }
}

namespace Xamarin.Facebook.Login
{
    public sealed class LoginResult : Java.Lang.Object { }

    public sealed class LoginManager : Java.Lang.Object
    {
        public static LoginManager Instance { get; } = new LoginManager();

        /// <summary>
        /// Ignores the callback in this stub, so no login result is ever delivered to it, whereas
        /// Facebook's LoginManager reports each login outcome to the registered callback.
        /// </summary>
        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback) { }
    }
}

namespace Xamarin.Facebook.Share
{
    using Xamarin.Facebook.Share.Model;
    using Xamarin.Facebook.Share.Widget;

    public sealed class SharerResult : Java.Lang.Object
    {
        public string PostId { get; internal set; }
    }

    public static class ShareApi
    {
        /// <summary>
        /// Only records the content in this stub and never calls the callback, unlike Facebook's
        /// ShareApi, which posts through the Graph API and reports the outcome to the callback.
        /// </summary>
        public static void Share(ShareContent shareContent, IFacebookCallback callback) => ShareDialog.Record(shareContent);
    }
}

namespace Xamarin.Facebook.Share.Model
{
    public abstract class ShareContent : Java.Lang.Object
    {
        public Android.Net.Uri ContentUrl { get; protected set; }

        public abstract class Builder : Java.Lang.Object
        {
            protected Android.Net.Uri contentUrl;

            public Builder SetContentUrl(Android.Net.Uri contentUrl)
            {
                this.contentUrl = contentUrl;
                return this;
            }
        }
    }

    public sealed class ShareLinkContent : ShareContent
    {
        public new sealed class Builder : ShareContent.Builder
        {
            public ShareLinkContent Build() => new ShareLinkContent { ContentUrl = contentUrl };
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    using Xamarin.Facebook.Share.Model;

    public sealed class ShareDialog : Java.Lang.Object
    {
        public static readonly List<string> Shared = new List<string>();

        public const int RequestCode = 64207;
        readonly Activity activity;

        public ShareDialog(Activity activity) => this.activity = activity;

        /// <summary>
        /// Always true in this stub; Facebook's ShareDialog checks whether that content type can be
        /// shown on the device.
        /// </summary>
        public static bool CanShow(Java.Lang.Class contentType) => true;

        public void RegisterCallback(ICallbackManager callbackManager, IFacebookCallback callback)
        {
            if (callbackManager is CallbackManagerFactory.CallbackManager m) m.Callbacks[RequestCode] = callback;
        }

        // The Facebook app's share activity opens for a result, which comes back through the activity's OnActivityResult.
        public void Show(ShareContent content)
        {
            Record(content);
            activity?.StartActivityForResult(new Intent("com.facebook.platform.PLATFORM_ACTIVITY").PutExtra("link", content.ContentUrl?.ToString()), RequestCode);
        }

        internal static void Record(ShareContent content)
        {
            lock (Shared)
                Shared.Add(content.ContentUrl?.ToString());
            Log.Info("Facebook", "shared " + content.ContentUrl);
        }
    }
}

namespace Com.Appsflyer
{
    public interface IAppsFlyerConversionListener
    {
        void OnAppOpenAttribution(IDictionary<string, string> p0);
        void OnAttributionFailure(string p0);
        void OnConversionDataFail(string p0);
        void OnConversionDataSuccess(IDictionary<string, Java.Lang.Object> p0);
    }

    public static class AFInAppEventType
    {
        public const string CompleteRegistration = "af_complete_registration";
        public const string Login = "af_login";
    }

    public static class AFInAppEventParameterName
    {
        public const string RegistrationMethod = "af_registration_method";
    }

    public class AppsFlyerLib : Java.Lang.Object
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, Java.Lang.Object>>> Events = new List<KeyValuePair<string, IDictionary<string, Java.Lang.Object>>>();

        public static AppsFlyerLib Instance { get; } = new AppsFlyerLib();
        public string CustomerUserId { get; private set; }

        /// <summary>
        /// The listener is ignored here, so no conversion or attribution callbacks ever arrive,
        /// unlike the AppsFlyer SDK, which reports them to it.
        /// </summary>
        public AppsFlyerLib Init(string key, IAppsFlyerConversionListener conversionDataListener, Context context) => this;
        public void Start(Context context, string key) { }
        public void SetCustomerUserId(string id) => CustomerUserId = id;
        public void UpdateServerUninstallToken(Context context, string refreshedToken) { }

        public void LogEvent(Context context, string eventName, IDictionary<string, Java.Lang.Object> eventValues)
        {
            lock (Events)
                Events.Add(new KeyValuePair<string, IDictionary<string, Java.Lang.Object>>(eventName, eventValues));
            Log.Info("AppsFlyer", eventName + " " + string.Join(",", eventValues.Select(v => v.Key + "=" + v.Value)));
        }
    }
}

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        public string PNSHandle { get; internal set; }
        public ICollection<string> Tags { get; internal set; }
    }

    public class TemplateRegistration : Registration
    {
        public string TemplateName { get; internal set; }
        public string Template { get; internal set; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        public static readonly List<Registration> Registrations = new List<Registration>();

        public NotificationHub(string notificationHubPath, string connectionString, Context context) { }

        /// <summary>
        /// Only appends to the static Registrations list in this stub; the Azure binding registers
        /// the handle with the notification hub service over the network.
        /// </summary>
        public Registration Register(string pnsHandle, params string[] tags) => Add(new Registration { PNSHandle = pnsHandle, Tags = tags });

        public TemplateRegistration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags) =>
            Add(new TemplateRegistration { PNSHandle = pnsHandle, TemplateName = templateName, Template = template, Tags = tags });

        static T Add<T>(T registration) where T : Registration
        {
            lock (Registrations)
                Registrations.Add(registration);
            return registration;
        }
    }
}

namespace AndroidHUD
{
    public class AndHUD
    {
        public static AndHUD Shared { get; } = new AndHUD();
        public string Status { get; private set; }

        /// <summary>
        /// Only sets Status in this stub and draws nothing, unlike AndHUD, which shows a progress
        /// overlay.
        /// </summary>
        public void Show(Context context, string status = null) => Status = status ?? "";
        public void Dismiss(Context context = null) => Status = null;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
