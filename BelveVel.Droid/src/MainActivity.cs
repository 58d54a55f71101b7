/*
 * Hosts the Android side of the Xamarin.Forms app as its launcher activity. OnCreate initialises
 * the UI frameworks, plugins and SDKs in a fixed order and loads the shared App. It then sets up
 * push notifications, a periodic background job, a key that needs user authentication, and the
 * install-referrer lookup. Intents arriving at launch, or later through OnNewIntent, go to
 * NotificationClickedOn, which reads notification extras, verified app links and Firebase dynamic
 * links into the static AppData for the shared code. Picker and credential results come back
 * through OnActivityResult into TaskCompletionSource properties, which callers must assign before
 * starting the matching activity.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Gms.Extensions;
using Android.OS;
using Android.Gms.Tasks;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using BelveVel.Models;

using Com.Appsflyer;

using Xamarin.Essentials;

using Android.Security.Keystore;
using Java.Security;
using Javax.Crypto;
using Plugin.CurrentActivity;

using Plugin.Fingerprint;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

using BelveVel.Service;
using System.IO;
using Syncfusion.Licensing;
using Firebase;
using UXDivers.Grial;
using Android.Gms.Common;
using Firebase.Installations;
using Firebase.Messaging;
using Firebase.DynamicLinks;
using System.Net.Http;
using Xamarin.Facebook;
using Android;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Facebook.AppEvents;
using Android.Content.PM;
using BelveVel.Droid.Service;
using Result = Android.App.Result;

namespace BelveVel.Droid
{
    /// <summary>
    /// SingleTop makes Android deliver a link or notification tap to OnNewIntent when this activity
    /// is already on top, instead of creating a new instance. The two filters accept https links
    /// with any path on two hosts, and AutoVerify asks Android to verify them as app links. Because
    /// ScreenSize and Orientation changes are declared as handled, rotating the device does not
    /// recreate the activity.
    /// </summary>
    [Activity(Label = "BelveVel", Icon = "@mipmap/ic_launcher", MainLauncher = true, LaunchMode = LaunchMode.SingleTop,
              Theme = "@style/Theme.Splash", ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    [IntentFilter(new[] { Intent.ActionView },
                  DataScheme = "https",
                  DataHost = "app.example",
                  DataPathPrefix = "/",
                  AutoVerify = true,
                  Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]

    [IntentFilter(new[] { Intent.ActionView },
                  DataScheme = "https",
                  DataHost = "links.example",
                  DataPathPrefix = "/",
                  AutoVerify = true,
                  Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault })]

    public class MainActivity : FormsAppCompatActivity, IOnSuccessListener
    {
        // Attribute
        private ICallbackManager callbackManager;
        private FacebookCallback<Xamarin.Facebook.Share.SharerResult> shareCallback;
        private PendingAction pendingAction;
        // Kept in a field so the setup callback can reach it. OnConnectionEstablished ends and
        // disposes it after one use.
        private Com.Android.Installreferrer.Api.InstallReferrerClient referrerClient;

        // Assigned in OnCreate before LoadApplication, so platform code reached from the shared
        // App can get the running activity. Each newly created instance replaces it.
        internal static MainActivity Instance { get; private set; }
        // Alias under which CreateKey generates its AES key in the Android keystore.
        private static readonly string KEY_NAME = "welldone";
        // The key stays usable for this many seconds after the user last confirmed their device
        // credential.
        private static readonly int AUTHENTICATION_DURATION_SECONDS = 10;

        // Copied into AppData.Version on every OnCreate so the shared code can read it.
        public static string Version = "202212003";

        // OnActivityResult compares requestCode with PickImageId. Any code without its own branch
        // there goes to the Facebook callback manager.
        public static readonly int PickImageId = 1000;
        public static readonly int TakeImageId = 1011;



        // Fetched in OnCreate. IsKeyguardSecure decides whether CreateKey runs, because Android
        // refuses to generate a key that requires user authentication without a secure lock
        // screen.
        public KeyguardManager keyguardManager { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            Android.Util.Log.Debug(AppConstants.DebugTag, "OnCreate Begin");


            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // FormsAppCompatActivity reads these layouts when it builds the tabs and toolbar, so
            // they are set before base.OnCreate.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;


            // Facebooksdk

            CrossFingerprint.SetCurrentActivityResolver(() => this);

            FacebookSdk.SdkInitialize(ApplicationContext);

            // Reset on every creation. NotificationClickedOn sets it to 1 only when the intent has
            // a source of 1 or more and neither a promo_id nor a url extra.
            AppData.ClickTo = 0;

            AppData.AppType = 0;

            AppData.Version = Version;

            // Any failure while reading the first configured locale is swallowed, and
            // AppData.Locale keeps its earlier value. Country is the region part of the locale;
            // for th-TH it is "TH".
            try
            {
                var locale = Resources.Configuration.Locales.Get(0);
                if (locale != null)
                {
                    AppData.Locale = locale.Country;
                }
            }
            catch
            {
            }

            // Switches from the splash theme declared on the activity to the main theme. It must
            // come before base.OnCreate so the window is built with it.
            base.SetTheme(Resource.Style.MainTheme);
            base.OnCreate(savedInstanceState);

            keyguardManager = (KeyguardManager)GetSystemService(KeyguardService);



            //Remove the black border lines from images
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(enableFastRenderer: false);
            // Forms flags only take effect when they are set before Forms.Init.
            Forms.SetFlags(new[] { "FastRenderers_Experimental" });

            // Initialises Xamarin.Essentials, which Launcher in NotificationClickedOn and the
            // permission forwarding in OnRequestPermissionsResult depend on.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            Forms.Init(this, savedInstanceState);


            //Fix bug DateTimePicker Crash some Android phones
            if (AppData.CurrentCulture == ("th-TH"))
            {
                // The created object is discarded; only the act of constructing it matters here.
                new System.Globalization.ThaiBuddhistCalendar();
            }
            else if (AppData.CurrentCulture == "vi-VN")
            {
                // For vi-VN, the current thread's culture becomes en-US from here on, which
                // changes how code on this thread formats dates and numbers.
                System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");

            }

            Instance = this;
            Rg.Plugins.Popup.Popup.Init(this);

            Forms.Init(this, savedInstanceState);
            // Firebase must be initialised before FirebaseInstallations, FirebaseMessaging and
            // FirebaseDynamicLinks are used below and in NotificationClickedOn.
            FirebaseApp.InitializeApp(this);

            Xamarin.Forms.Platform.Android.AppLinks.AndroidAppLinks.Init(this);

            Acr.UserDialogs.UserDialogs.Init(this);

            CrossCurrentActivity.Current.Init(this, savedInstanceState);

            GrialKit.Init(this, "BelveVel.Droid.GrialLicense");

            // Creates the channel before any notification can be posted to it.
            CreateNotificationChannel();

            LoadApplication(new BelveVel.App());
            // NotificationClickedOn is async void. It runs synchronously up to its first awaited
            // call, and then OnCreate continues without waiting. AppData fields it sets after an
            // await may therefore be written after the shared App has started reading them.
            NotificationClickedOn(Intent);


            // Without Play Services, this exception leaves OnCreate. The token request, Prism
            // subscription, key creation, job scheduling, AppsFlyer start and install-referrer
            // lookup below then never run.
            if (IsPlayServiceAvailable() == false)
            {
                throw new Exception("This device does not have Google Play Services and cannot receive push notifications.");
            }

            // GetToken(true) forces a fresh installation token. Because this activity implements
            // IOnSuccessListener, the result is delivered to OnSuccess.
            FirebaseInstallations.Instance.GetToken(true).AddOnSuccessListener(this);

            // Must run after LoadApplication, because it resolves the container through
            // PrismApplicationBase.Current.
            SubscribePrismEvent();



            // CreateKey runs on every creation while a secure lock screen exists. It throws on
            // failure, which ends OnCreate at this point.
            if (keyguardManager.IsKeyguardSecure)
            {
                CreateKey();
            }


            // Job Scheduler
            try
            {
                JobScheduler js = (JobScheduler)GetSystemService(JobSchedulerService);
                Java.Lang.Class jobServiceClass = Java.Lang.Class.FromType(typeof(MessageJob));
                ComponentName jobService = new ComponentName(this, jobServiceClass);
                // Job id 1: scheduling again with the same id replaces the existing job, so
                // repeated creations keep a single periodic job rather than adding more.
                JobInfo.Builder builder = new JobInfo.Builder(1, jobService);

                //Minimum repeat every 15 minutes for Android 7.0 or later
                if (Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
                {
                    // The period is 60000 × 15 = 900000 ms (15 minutes), with a 60000 ms flex
                    // window at its end. SetPersisted keeps the job across reboots, which requires
                    // the RECEIVE_BOOT_COMPLETED permission.
                    builder.SetPeriodic(60000 * 15, 60000);
                    builder.SetPersisted(true);
                    JobInfo jobInfo = builder.Build();
                    int resultCode = js.Schedule(jobInfo);
                }
                else
                {
                    //Repeat every 1 second before Android 7.0
                    builder.SetPeriodic(1000);
                    builder.SetPersisted(true);
                    JobInfo jobInfo = builder.Build();
                    int resultCode = js.Schedule(jobInfo);
                }
            }
            catch
            {

            }


            // Your app's Apps Flyer Registration
            AppsFlyerLib.Instance.Init("YOUR_APPSFLYER_DEV_KEY", new AppsFlyerConversionDelegate(this), Application);
            AppsFlyerLib.Instance.Start(Application, "YOUR_APPSFLYER_DEV_KEY");

            // Cleared before connecting. OnConnectionEstablished sets it to true once it has read
            // a referrer, and an /invite dynamic link in NotificationClickedOn also sets it.
            AppData.CanInstallReferrer = false;

            referrerClient = Com.Android.Installreferrer.Api.InstallReferrerClient.NewBuilder(this).Build();
            // Connecting is asynchronous. The setup result code reaches OnSetupFinished through
            // the InstallReferrerState callback.
            referrerClient.StartConnection(new InstallReferrerState()
            {
                InstallReferrerSetupFinished = code => OnSetupFinished(referrerClient, code)
            });

        }

        // Only Ok goes on to read the referrer. All other codes, listed or not, do nothing and do
        // not end the connection.
        static void OnSetupFinished(Com.Android.Installreferrer.Api.InstallReferrerClient referrerClient, int code)
        {
            switch (code)
            {
                case Com.Android.Installreferrer.Api.InstallReferrerClient.InstallReferrerResponse.Ok:
                    OnConnectionEstablished(referrerClient);
                    break;
                case Com.Android.Installreferrer.Api.InstallReferrerClient.InstallReferrerResponse.FeatureNotSupported:
                    break;
                case Com.Android.Installreferrer.Api.InstallReferrerClient.InstallReferrerResponse.ServiceUnavailable:
                    break;
                case Com.Android.Installreferrer.Api.InstallReferrerClient.InstallReferrerResponse.DeveloperError:
                    break;
                case Com.Android.Installreferrer.Api.InstallReferrerClient.InstallReferrerResponse.PermissionError:
                    break;
                default:
                    break;
            }
        }

        private static bool ServerCertificateCustomValidation(HttpRequestMessage requestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslErrors)
        {

            Console.WriteLine(string.Format("Requested URI: {0}", requestMessage.RequestUri));
            Console.WriteLine("Effective date: " + certificate.GetEffectiveDateString());
            Console.WriteLine("Exp date: " + certificate.GetExpirationDateString());
            Console.WriteLine("Issuer: " + certificate.Issuer);
            Console.WriteLine("Subject: " + certificate.Subject);
            Console.WriteLine(string.Format("Errors: {0}", sslErrors));
            return sslErrors == System.Net.Security.SslPolicyErrors.None;
        }

        static void OnConnectionEstablished(Com.Android.Installreferrer.Api.InstallReferrerClient referrerClient)
        {
            // If an /invite dynamic link has already set CanInstallReferrer, the store referrer is
            // not read and the link's id stays in ReferrerUrl.
            if (referrerClient.IsReady && !AppData.CanInstallReferrer)
            {
                AppData.CanInstallReferrer = true;

                Com.Android.Installreferrer.Api.ReferrerDetails response = referrerClient.InstallReferrer;
                // Stores the raw referrer string. The same field holds an invite id when it is set
                // from a link.
                AppData.ReferrerUrl = response.InstallReferrer;
            }
            // The client is ended and disposed whether or not a referrer was read, so it cannot be
            // used again afterwards.
            if (referrerClient != null)
            {
                referrerClient.EndConnection();
            }
            referrerClient?.Dispose();
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Forwarding the result to Essentials lets its pending permission requests complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        // Builds an override configuration whose font scale is 1.0. The activity's text sizes then
        // ignore the user's system font-size setting, and the rest of the configuration comes from
        // the base context.
        protected override void AttachBaseContext(Context @base)
        {
            Android.Content.Res.Configuration configuration = new Android.Content.Res.Configuration();
            configuration.SetToDefaults();
            configuration.FontScale = 1.0f;
            Context newContext = @base.CreateConfigurationContext(configuration);
            base.AttachBaseContext(newContext);
        }

        public override void OnBackPressed()
        {
            // Handle the popup's back button press
            Rg.Plugins.Popup.Popup.SendBackPressed(base.OnBackPressed);
        }


        // The launching caller awaits this source. It must be assigned before the picker starts,
        // because OnActivityResult calls SetResult on it. A second SetResult on the same source
        // throws, so each pick needs a new source.
        public TaskCompletionSource<System.IO.Stream> PickImageTaskCompletionSource { set; get; }
        public TaskCompletionSource<string> TakeImageTaskCompletionSource { set; get; }
        public TaskCompletionSource<byte[]> TakeImageBytesTaskCompletionSource { set; get; }

        // Completed with true or false by OnActivityResult for request code 3, depending only on
        // whether the result was Ok.
        public TaskCompletionSource<bool> TakeAuthTaskCompletionSource { set; get; }

        public Activity HostActivity => this;
        public int ScanActivityRequestCode => 1001;

        // Dispatches on the request code: PickImageId goes to the image picker, 3 goes to the
        // credential prompt, and every other code goes to the Facebook callback manager.
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == PickImageId)
            {
                if ((resultCode == Result.Ok) && (data != null))
                {
                    Android.Net.Uri uri = data.Data;
                    // The opened stream goes to the awaiting caller, which owns it and must
                    // dispose it.
                    Stream stream = ContentResolver.OpenInputStream(uri);
                    PickImageTaskCompletionSource.SetResult(stream);
                }
                else
                {
                    // A cancelled pick or missing data completes with null instead of faulting, so
                    // the awaiting code must check for null.
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
            else if (requestCode == 3)
            { //Thumb Auth
                if ((resultCode == Result.Ok))
                {
                    TakeAuthTaskCompletionSource.SetResult(true);
                }
                else
                {
                    TakeAuthTaskCompletionSource.SetResult(false);
                }
            }
            else
            {
                FacebookService.GetInstance().callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }

        }

        // From Android 8.0, notifications posted to a channel that does not exist are dropped, so
        // the channel is created at startup. AppConstants.NotificationChannelName is used as both
        // the channel id and its name. Creating an existing id again leaves the channel in place.
        private void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var channelName = AppConstants.NotificationChannelName;
                var channelDescription = string.Empty;
                var channel = new NotificationChannel(channelName, channelName, NotificationImportance.Default)
                {
                    Description = channelDescription
                };

                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        // Returns false both for errors the user could resolve, logged with Google's error text,
        // and for unsupported devices.
        bool IsPlayServiceAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Android.Util.Log.Debug(AppConstants.DebugTag, GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    Android.Util.Log.Debug(AppConstants.DebugTag, "This device is not supported");
                }
                return false;
            }
            return true;
        }

        public string allowCert = "3082010A0282010100A56C6AE19BF69FBC1A2D73C442C17B7ACE25F93C9A4EB2A7520CEEE91C652A0196DB9F806B341BC166E2A5F9D62D54468C0D3D31A8F08D663E2AA96B63819CD0584053D9BFD26C56222DDB5D58DFAF0637EB94DB4725968776028533149ADB33BA5B49A7963143B7CC8F7C3E8ECE97BEF5A0892A98C9B8C6E5A4EF8DB9FAEAE914F2B56B1E410143B8A3FF89A6791685AF2C2BCEAEE2AAAEA01A88DCD92A2BEE91383F68146F58348E5B38CA32969D807C29F073536B450EF2009C08024CAC550079AD692129DBBB3E5668C1EB80C70C3F68F8D6263D4A354E9A834BA12F6303A5243B60F062787FAAF48E261AEAD2474E1822686D3519068E639B7C49EC9FBB0203010001";


        protected override void OnResume()
        {
            base.OnResume();

            // Logs 'install' and 'app activate' App Events.
            AppEventsLogger.ActivateApp(this);
        }

        protected override void OnPause()
        {
            base.OnPause();

            // Logs 'app deactivate' App Event.
            AppEventsLogger.DeactivateApp(this);
        }

        // With SingleTop the instance is reused. base.OnNewIntent does not replace the Intent
        // property, so the new intent is passed on directly.
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            NotificationClickedOn(intent);
        }

        // Handles sources in order: push extras, the promo_id, url or source case, a route extra,
        // app-link paths, then Firebase dynamic links. Later steps can overwrite AppData values
        // set by earlier ones; an intent with a route extra and a /route dynamic link ends with
        // the link's route. Exceptions after the first await escape this async void, such as
        // Convert.ToInt32 on non-numeric text.
        async void NotificationClickedOn(Intent intent)
        {
            if (intent != null)
            {
                // Defaults to 0 when the extra is absent.
                int source = intent.GetIntExtra("source", 0);

                // token and msg_id are each reported through MsgClick, so an intent that carries
                // both makes two calls with the same source.
                if (intent.HasExtra("token"))
                {
                    string _token = intent.GetStringExtra("token");

                    var Data3service = new Data3Service();
                    await Data3service.MsgClick(AppData.DeviceID, source, _token);
                }

                if (intent.HasExtra("msg_id"))
                {
                    string _msg_id = intent.GetStringExtra("msg_id");
                    var Data3service = new Data3Service();
                    await Data3service.MsgClick(AppData.DeviceID, source, _msg_id);
                }

                if (intent.HasExtra("promo_id"))
                {

                    var promoId = intent.GetStringExtra("promo_id");

                    var targetPage = intent.GetStringExtra("promo_id");

                    if (string.IsNullOrEmpty(promoId) == false)
                    {
                        // Convert.ToInt32 turns "42" into 42 and throws FormatException for text
                        // such as "abc".
                        AppData.PromoID = Convert.ToInt32(promoId);

                        // The click is reported only for a logged-in user; otherwise the id is
                        // only stored in AppData.PromoID.
                        if (string.IsNullOrEmpty(AppData.LoginToken) == false)
                        {
                            var Data3service = new Data3Service();
                            await Data3service.PromoClick(AppData.PromoID, AppData.DeviceID, AppData.LoginToken);
                        }
                    }

                    if (!string.IsNullOrEmpty(targetPage))
                    {
                        AppData.HasDiscount = true;
                    }
                }
                else if (intent.HasExtra("url"))
                {
                    string url = intent.GetStringExtra("url");
                    // The value ShareInfoPage selects a page name by language: Indonesian,
                    // Vietnamese and English each get their own page, and language 4 clears
                    // ShowPage. Any other language leaves ShowPage unchanged.
                    if (url == "ShareInfoPage")
                    {
                        if (AppData.Language == (int)Languages.indonesian)
                        {
                            AppData.ShowPage = "IDRShareInfoPage";
                        }
                        else if (AppData.Language == (int)Languages.vietnamese)
                        {
                            AppData.ShowPage = "VNDShareInfoPage";
                        }
                        else if (AppData.Language == (int)Languages.english)
                        {
                            AppData.ShowPage = "PHPShareInfoPage";
                        }
                        else if (AppData.Language == 4)
                        {
                            AppData.ShowPage = "";
                        }
                    }
                    else
                    {
                        // Any other url is handed to the system, which may open it in a browser or
                        // another app.
                        await Launcher.OpenAsync(url);
                    }
                }
                else
                {
                    // Reached only when neither a promo_id nor a url extra is present.
                    if (source >= 1)
                    {
                        AppData.ClickTo = 1;
                    }
                }



                if (intent.HasExtra("route"))
                {
                    string route = intent.GetStringExtra("route");
                    AppData.Route = route;
                }


                // Verified app links on app.example are matched by LastPathSegment. A path such as
                // /x/rate?promo_id=5 therefore also counts as rate and stores PromoID 5.
                if ((intent.Data != null) && intent.Data.EncodedAuthority == "app.example")
                {
                    if (intent.Data.LastPathSegment == "rate")
                    {
                        var promoId = intent.Data.GetQueryParameter("promo_id");

                        if (string.IsNullOrEmpty(promoId) == false)
                        {
                            AppData.PromoID = Convert.ToInt32(promoId);

                            if (string.IsNullOrEmpty(AppData.LoginToken) == false)
                            {

                                var Data3service = new Data3Service();
                                await Data3service.PromoClick(AppData.PromoID, AppData.DeviceID, AppData.LoginToken);
                            }
                        }
                    }

                    if (intent.Data.LastPathSegment == "route")
                    {
                        var route = intent.Data.GetQueryParameter("id");

                        if (string.IsNullOrEmpty(route) == false)
                        {
                            AppData.Route = route;
                        }
                    }

                    if (intent.Data.LastPathSegment == "invite")
                    {
                        var id = intent.Data.GetQueryParameter("id");

                        if (string.IsNullOrEmpty(id) == false)
                        {
                            // Unlike the dynamic-link /invite branch, this one leaves
                            // CanInstallReferrer unchanged, so a later install-referrer result can
                            // still overwrite ReferrerUrl.
                            AppData.ReferrerUrl = id;
                        }
                    }

                }

                // Runs for every intent, including intents without links. The result is null when
                // the intent carries no dynamic link.
                var dynamicLinkData = await FirebaseDynamicLinks.Instance.GetDynamicLink(intent);

                if (dynamicLinkData != null)
                {
                    Android.Util.Log.Debug(AppConstants.DebugTag, "DynamicLink result is not null");

                    // The awaited value arrives as a Java object and is cast to read its Link.
                    var dynamicLink = (PendingDynamicLinkData)dynamicLinkData;

                    var deepLink = dynamicLink.Link;

                    if (deepLink != null)
                    {
                        Android.Util.Log.Debug(AppConstants.DebugTag, "DeepLink is not null");
                        Android.Util.Log.Debug(AppConstants.DebugTag, string.Format("DeepLink URL is {0}", deepLink));


                        // Dynamic links compare the whole EncodedPath. A link /invite?id=7 matches
                        // and gives id "7", while /a/invite does not match, unlike the app-link
                        // checks above.
                        if (deepLink.EncodedPath == "/invite")
                        {
                            // If the referrer setup has not finished yet, setting this flag makes
                            // OnConnectionEstablished skip the store referrer, so this invite id
                            // is kept.
                            AppData.CanInstallReferrer = true;
                            var id = deepLink.GetQueryParameter("id");

                            if (string.IsNullOrEmpty(id) == false)
                            {
                                AppData.ReferrerUrl = id;
                            }
                        }

                        if (deepLink.EncodedPath == "/route")
                        {
                            var route = deepLink.GetQueryParameter("id");

                            if (string.IsNullOrEmpty(route) == false)
                            {
                                AppData.Route = route;
                            }
                        }


                        if (deepLink.EncodedPath == "/rate")
                        {
                            var promoId = deepLink.GetQueryParameter("promo_id");

                            if (string.IsNullOrEmpty(promoId) == false)
                            {
                                AppData.PromoID = Convert.ToInt32(promoId);

                                if (string.IsNullOrEmpty(AppData.LoginToken) == false)
                                {

                                    var Data3service = new Data3Service();
                                    await Data3service.PromoClick(AppData.PromoID, AppData.DeviceID, AppData.LoginToken);
                                }
                            }
                        }
                    }

                }

            }

        }

        // Receives the installation token result. It prefers the messaging token from
        // FirebaseMessaging, and only if fetching that throws does it call getToken on the result
        // by reflection. A non-empty token is stored in AppData.PushCode and then registered.
        public async void OnSuccess(Java.Lang.Object result)
        {
            string sToken;

            try
            {
                var token = await FirebaseMessaging.Instance.GetToken();
                sToken = token.ToString();
            }
            catch (Exception)
            {
                sToken = result.Class.GetMethod("getToken").Invoke(result).ToString();
            }

            AppData.PushCode = sToken;

            if (string.IsNullOrEmpty(AppData.PushCode) == false)
            {
                // Task.Run moves registration off the UI thread. Because SendRegistrationToServer
                // is async void, this await finishes when that method reaches its first await, not
                // when registration completes.
                await System.Threading.Tasks.Task.Run(() => RegisterPushCode());
            }
        }

        void RegisterPushCode()
        {
            SendRegistrationToServer(AppData.PushCode);
        }

        private async void SendRegistrationToServer(string token)
        {
            // Register device with Azure Notification Hubs using the token from FCM
            try
            {
                var language = System.Globalization.CultureInfo.CurrentCulture.Name;
                // The tags let the hub target devices by culture name (for example th-TH), by the
                // shared default group, or by this device id.
                string[] tags = new string[] { language, "default", AppData.DeviceID };



                // create Azure notification hub client 
                WindowsAzure.Messaging.NotificationHub hub = new WindowsAzure.Messaging.NotificationHub(AppConstants.NotificationHubName, AppConstants.ListenConnectionString, this);

                // A native registration is made first, and its PNS handle is then used for a
                // template registration named defaultTemplate with the same tags.
                WindowsAzure.Messaging.Registration hubRegistration = hub.Register(token, tags);

                string FCMpnSHandle = hubRegistration.PNSHandle;
                WindowsAzure.Messaging.TemplateRegistration templateRegistration = hub.RegisterTemplate(FCMpnSHandle, "defaultTemplate", AppConstants.FCMTemplateBody, tags);


                var Data3service = new Data3Service();
                // After the hub, the token and culture name are also sent through
                // RegisterTokenAsync. A failure in any step is logged and swallowed, so the app
                // runs on without registration.
                await Data3service.RegisterTokenAsync(AppData.DeviceID, token, language);
            }
            catch (Exception ex)
            {
                Android.Util.Log.Error(AppConstants.DebugTag, "Error registering device: " + ex.Message);
            }
        }

        public void SubscribePrismEvent()
        {
            var container = (IContainerProvider)Prism.PrismApplicationBase.Current.Container;
            var eventAggregator = container.Resolve<IEventAggregator>();
            // All allows free rotation, Portrait locks portrait, and any other value locks
            // landscape.
            eventAggregator.GetEvent<CustomScreenOrientationEvent>().Subscribe(x =>
            {
                if (CustomScreenOrientation.All == x.CustomScreenOrientation)
                {
                    RequestedOrientation = ScreenOrientation.Unspecified;
                }
                else if (CustomScreenOrientation.Portrait == x.CustomScreenOrientation)
                {
                    RequestedOrientation = ScreenOrientation.Portrait;
                }
                else
                {
                    RequestedOrientation = ScreenOrientation.Landscape;
                }
            });
        }

        // Generates an AES key with CBC and PKCS7 padding for encryption and decryption. The key
        // can only be used within AUTHENTICATION_DURATION_SECONDS of the user confirming their
        // device credential. Any keystore failure is wrapped in a SystemException, which OnCreate
        // does not catch.
        private void CreateKey()
        {
            try
            {
                KeyStore keyStore = KeyStore.GetInstance("AndroidKeyStore");
                // An AndroidKeyStore instance must be loaded before use; null means there is no
                // stream to read it from.
                keyStore.Load(null);
                var keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, "AndroidKeyStore");
                keyGenerator.Init(new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                .SetBlockModes(KeyProperties.BlockModeCbc)
                .SetUserAuthenticationRequired(true)
                .SetUserAuthenticationValidityDurationSeconds(AUTHENTICATION_DURATION_SECONDS)
                .SetEncryptionPaddings(KeyProperties.EncryptionPaddingPkcs7)
                .Build());
                keyGenerator.GenerateKey();
            }
            catch (Exception ex)
            {
                throw new SystemException("Failed to create a symmetric key", ex);
            }
        }

        private void ShowAuthenticationScreen()
        {
            Intent intent = keyguardManager.CreateConfirmDeviceCredentialIntent(null, null);
            if (intent != null)
            {
                StartActivityForResult(intent, 1);
            }
        }

        private void ShowAlert(string title, string msg, string buttonText = null)
        {
            new AlertDialog.Builder(Parent)
                .SetTitle(title)
                .SetMessage(msg)
                .SetPositiveButton(buttonText, (s2, e2) => { })
                .Show();
        }

        private enum PendingAction
        {
            NONE = 0,
            POST_PHOTO = 1,
            POST_STATUS_UPDATE = 2,
        }
    }
}
