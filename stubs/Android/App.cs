// Stand-in for Android.App and Android.App.Job from Mono.Android: activities, services, dialogs, notifications, jobs.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public bool AutoVerify { get; set; }
        public string[] Categories { get; set; }
        public string DataHost { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataScheme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }

    public partial class Application : ContextWrapper
    {
        static readonly Lazy<Application> instance = new Lazy<Application>(() => new Application());

        public Application() : base(null) { }

        public static Context Context => instance.Value;
    }

    public class Service : ContextWrapper
    {
        public Service() : base(null) { }
    }

    public partial class Activity : ContextWrapper
    {
        public static readonly List<(Context From, Intent Intent, int RequestCode)> Started = new List<(Context, Intent, int)>();
        public static event Action<Context, Intent, int> ActivityStarted;
        public static event Action<Activity> ActivityFinished;

        public Activity() : base(null)
        {
            Content.Res.Resources.App = Content.Res.Resources.App ?? GetType().Assembly;
            Window = new Window(this);
        }

        public Intent Intent { get; set; } = new Intent("android.intent.action.MAIN");
        public global::Android.App.Application Application => (global::Android.App.Application)global::Android.App.Application.Context;
        public Activity Parent => null;
        public Window Window { get; }
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Unlike Android, finishing only sets IsFinishing and raises ActivityFinished; no later
        /// lifecycle callback runs.
        /// </summary>
        public virtual void Finish()
        {
            IsFinishing = true;
            ActivityFinished?.Invoke(this);
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));

        public void SetContentView(View view)
        {
            var decor = (ViewGroup)Window.DecorView;
            decor.RemoveAllViews();
            decor.AddView(view);
        }

        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Start(this, intent, requestCode);

        /// <summary>
        /// Unlike Android, no activity is created or shown. A start request is only appended to
        /// Started, logged and passed to ActivityStarted handlers, and no result comes back unless
        /// a caller invokes PerformActivityResult.
        /// </summary>
        internal static void Start(Context from, Intent intent, int requestCode)
        {
            lock (Started)
                Started.Add((from, intent, requestCode));
            Util.Log.Info("ActivityManager", "START " + (intent.Component?.ClassName ?? intent.Action));
            ActivityStarted?.Invoke(from, intent, requestCode);
        }

        /// <summary>
        /// Unlike Android's start sequence, there is no OnStart step; OnCreate and OnResume run at
        /// once, in that order, on the calling thread.
        /// </summary>
        public static Activity Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component.Class.Type);
            activity.Intent = intent;
            activity.PerformCreate(null);
            activity.PerformResume();
            return activity;
        }

        public void PerformCreate(Bundle savedInstanceState)
        {
            if (BaseContext == null)
                AttachBaseContext(global::Android.App.Application.Context);
            OnCreate(savedInstanceState);
        }

        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
        public void PerformBackPressed() => OnBackPressed();
    }

    public class Dialog : Java.Lang.Object
    {
        public static readonly List<Dialog> Showing = new List<Dialog>();

        public Dialog(Context context) => Context = context;

        public Context Context { get; }

        /// <summary>
        /// Nothing is drawn, unlike Android: showing only adds the dialog once to Showing and logs
        /// its text.
        /// </summary>
        public void Show()
        {
            lock (Showing)
                if (!Showing.Contains(this))
                    Showing.Add(this);
            Util.Log.Info("Dialog", ToString());
        }

        public void Dismiss()
        {
            lock (Showing)
                Showing.Remove(this);
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) => Which = which;

        public int Which { get; }
    }

    public class AlertDialog : Dialog
    {
        EventHandler<DialogClickEventArgs> positive;

        AlertDialog(Context context) : base(context) { }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string PositiveButtonText { get; private set; }
        public View View { get; private set; }

        public void PerformPositiveClick()
        {
            positive?.Invoke(this, new DialogClickEventArgs(-1));
            Dismiss();
        }

        public override string ToString() => $"{Title}: {Message}";

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog d;

            public Builder(Context context) => d = new AlertDialog(context);

            public Builder SetTitle(string title)
            {
                d.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                d.Message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                d.View = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                d.PositiveButtonText = text;
                d.positive = handler;
                return this;
            }

            public AlertDialog Create() => (AlertDialog)d.MemberwiseClone();

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public sealed class KeyguardManager : Java.Lang.Object
    {
        internal KeyguardManager() { }

        // Whether the phone has a screen lock set; a test may turn it off.
        public static bool Secure { get; set; } = true;

        public bool IsKeyguardSecure => Secure;

        public Intent CreateConfirmDeviceCredentialIntent(string title, string description) => !IsKeyguardSecure ? null
            : new Intent("android.app.action.CONFIRM_DEVICE_CREDENTIAL").PutExtra("android.app.extra.TITLE", title).PutExtra("android.app.extra.DESCRIPTION", description);
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    public sealed class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16
    }

    public sealed class Notification : Java.Lang.Object
    {
        public const string ExtraShowWhen = "android.showWhen";
        public const string ExtraText = "android.text";
        public const string ExtraTitle = "android.title";

        public Bundle Extras { get; } = new Bundle();
        public string ChannelId { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public NotificationFlags Flags { get; internal set; }
        public int Icon { get; internal set; }

        public override string ToString() => $"{Extras.GetString(ExtraTitle)}: {Extras.GetString(ExtraText)}";
    }

    public sealed class NotificationManager : Java.Lang.Object
    {
        public static readonly List<Notification> Posted = new List<Notification>();
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        internal NotificationManager() { }

        public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

        /// <summary>
        /// Always true in this stub, whereas Android reports whether the user has blocked the app's
        /// notifications.
        /// </summary>
        public bool AreNotificationsEnabled() => true;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
                channels[channel.Id] = channel;
        }

        /// <summary>
        /// Unlike Android, nothing reaches the status bar and the id is ignored. A second post with
        /// the same id adds another entry to Posted instead of replacing the first.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            lock (Posted)
                Posted.Add(notification);
            Console.WriteLine($"[Notification {id}] {notification}");
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        readonly Context context;
        readonly Intent intent;
        readonly PendingIntentFlags flags;
        bool sent;

        PendingIntent(Context context, Intent intent, PendingIntentFlags flags)
        {
            this.context = context;
            this.intent = intent;
            this.flags = flags;
        }

        /// <summary>
        /// Unlike Android, requestCode is ignored and each call builds a new object. UpdateCurrent
        /// therefore has no effect, and calls with equal intents never share one PendingIntent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(context, intent, flags);

        public void Send()
        {
            if (sent && flags.HasFlag(PendingIntentFlags.OneShot))
                throw new CanceledException();
            sent = true;
            context.StartActivity(intent);
        }

        public class CanceledException : Java.Lang.Exception { }
    }
}

namespace Android.App.Job
{
    public abstract class JobService : Service
    {
        public abstract bool OnStartJob(JobParameters @params);
        public abstract bool OnStopJob(JobParameters @params);

        /// <summary>
        /// Only logs in this stub. On Android this call tells the scheduler the job is done and,
        /// when wantsReschedule is true, has the job retried.
        /// </summary>
        public void JobFinished(JobParameters @params, bool wantsReschedule) =>
            Util.Log.Debug("JobScheduler", $"job {@params.JobId} finished, reschedule {wantsReschedule}");
    }

    public sealed class JobParameters : Java.Lang.Object
    {
        public JobParameters(int jobId) => JobId = jobId;

        public int JobId { get; }
    }

    public sealed class JobInfo : Java.Lang.Object
    {
        public int Id { get; private set; }
        public ComponentName Service { get; private set; }
        public long IntervalMillis { get; private set; }
        public long FlexMillis { get; private set; }
        public bool IsPeriodic { get; private set; }
        public bool IsPersisted { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly JobInfo info = new JobInfo();

            public Builder(int jobId, ComponentName jobService)
            {
                info.Id = jobId;
                info.Service = jobService;
            }

            public Builder SetPeriodic(long intervalMillis) => SetPeriodic(intervalMillis, intervalMillis);

            /// <summary>
            /// No lower bound is applied here, unlike Android, which raises a periodic interval
            /// below fifteen minutes, and a flex that is too small, to their minimums.
            /// </summary>
            public Builder SetPeriodic(long intervalMillis, long flexMillis)
            {
                info.IsPeriodic = true;
                info.IntervalMillis = intervalMillis;
                info.FlexMillis = flexMillis;
                return this;
            }

            public Builder SetPersisted(bool isPersisted)
            {
                info.IsPersisted = isPersisted;
                return this;
            }

            public JobInfo Build() => info;
        }
    }

    public sealed class JobScheduler : Java.Lang.Object
    {
        public const int ResultSuccess = 1;
        readonly List<JobInfo> jobs = new List<JobInfo>();

        internal JobScheduler() { }

        public IList<JobInfo> AllPendingJobs
        {
            get { lock (jobs) return jobs.ToList(); }
        }

        public int Schedule(JobInfo job)
        {
            lock (jobs)
            {
                jobs.RemoveAll(j => j.Id == job.Id);
                jobs.Add(job);
            }
            Util.Log.Debug("JobScheduler", $"scheduled job {job.Id} ({job.Service.ClassName}) every {job.IntervalMillis} ms");
            return ResultSuccess;
        }

        // The system's side: each scheduled job's service is started, as when its period comes round.
        public void RunScheduled()
        {
            foreach (var job in AllPendingJobs)
                ((JobService)Activator.CreateInstance(job.Service.Class.Type)).OnStartJob(new JobParameters(job.Id));
        }
    }
}
