// Stand-in for Android.Content/.PM/.Res, Android.OS, Android.Net, Android.Util and Android.Manifest from Mono.Android.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.App.Job;
using Android.Content.PM;
using Android.Content.Res;
using Android.Hardware.Camera2;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string InstallPackages = "android.permission.INSTALL_PACKAGES";
        }
    }
}

namespace Android.Content
{
    public partial class Context : Java.Lang.Object
    {
        public const string CameraService = "camera";
        public const string JobSchedulerService = "jobscheduler";
        public const string KeyguardService = "keyguard";
        public const string NotificationService = "notification";
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
        internal static readonly HashSet<string> Granted = new HashSet<string>();
        internal Resources resources;

        public virtual Context ApplicationContext => Application.Context;
        public virtual Resources Resources => resources ?? (resources = new Resources(Configuration.Device()));
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PackageManager PackageManager { get; } = new PackageManager();
        public Java.IO.File FilesDir => Dir("files");
        public Java.IO.File CacheDir => Dir("cache");

        internal static Java.IO.File Dir(string name)
        {
            var path = Path.Combine(HostPlatform.DataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// Only the camera, keyguard, job scheduler and notification services exist here, and any
        /// other name gives null, while Android returns managers for many more service names.
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                    services[name] = service = name switch
                    {
                        CameraService => new CameraManager(),
                        KeyguardService => new KeyguardManager(),
                        JobSchedulerService => new JobScheduler(),
                        NotificationService => new NotificationManager(),
                        _ => null
                    };
                return service;
            }
        }

        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) =>
            new Context { resources = new Resources(Resources.Configuration.Merge(overrideConfiguration)) };

        /// <summary>
        /// Receivers run one after another on the calling thread before this returns, whereas
        /// Android's sendBroadcast returns at once and delivers the intent later.
        /// </summary>
        public virtual void SendBroadcast(Intent intent)
        {
            Util.Log.Debug("Broadcast", intent.Action + " " + intent.Data);
            foreach (var t in Components(typeof(BroadcastReceiver), intent.Action))
                ((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(this, intent);
        }

        // The app's components declared for an action, as the package manager reads them from the manifest.
        internal static IEnumerable<Type> Components(Type kind, string action) => Resources.App == null ? Enumerable.Empty<Type>()
            : Resources.App.GetTypes().Where(t => kind.IsAssignableFrom(t) && !t.IsAbstract && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));

        public virtual void StartActivity(Intent intent) => Activity.Start(this, intent, -1);

        /// <summary>
        /// This does nothing here, unlike Android, which sets the context's theme.
        /// </summary>
        public virtual void SetTheme(int resid) { }
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) => BaseContext = @base;

        public Context BaseContext { get; private set; }
        public override Resources Resources => BaseContext?.Resources ?? base.Resources;

        protected virtual void AttachBaseContext(Context @base) => BaseContext = @base;
    }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        MultipleTask = 0x08000000,
        NewTask = 0x10000000
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionLockedBootCompleted = "android.intent.action.LOCKED_BOOT_COMPLETED";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) => Action = action;
        public Intent(Context packageContext, Type type) => Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));

        public string Action { get; private set; }
        public string Type { get; private set; }
        public Net.Uri Data { get; set; }
        public ActivityFlags Flags { get; private set; }
        public ComponentName Component { get; set; }
        public Bundle Extras { get; } = new Bundle();

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Extras.Put(ExtraIntent, target);
            return chooser.PutExtra(ExtraTitle, title);
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent SetData(Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras.PutString(name, value);
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            Extras.PutInt(name, value);
            return this;
        }

        public bool HasExtra(string name) => Extras.ContainsKey(name);
        public string GetStringExtra(string name) => Extras.GetString(name);
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// The package context is ignored here, while Android's ComponentName also keeps the
        /// package name.
        /// </summary>
        public ComponentName(Context pkg, Java.Lang.Class cls) => Class = cls;

        public Java.Lang.Class Class { get; }
        public string ClassName => Class.Name;
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool DirectBootAware { get; set; }
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Permission { get; set; }
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// Only file URIs open here, and any other scheme throws FileNotFoundException, whereas
        /// Android also opens content and android.resource URIs.
        /// </summary>
        public Stream OpenInputStream(Net.Uri uri) =>
            uri.Scheme == "file" ? File.OpenRead(uri.Path) : throw new FileNotFoundException("No content provider: " + uri);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public sealed class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";

        /// <summary>
        /// Only the camera feature is reported present, whatever the host, while Android answers
        /// from the device's hardware.
        /// </summary>
        public bool HasSystemFeature(string name) => name == FeatureCamera;
    }
}

namespace Android.Content.Res
{
    public sealed class Resources : Java.Lang.Object
    {
        internal static Assembly App;
        static Dictionary<int, string> names;

        internal Resources(Configuration configuration) => Configuration = configuration;

        public Configuration Configuration { get; }

        static Dictionary<int, string> Names()
        {
            if (names == null && App != null)
                names = App.GetTypes().Where(t => t.Name == "Resource").SelectMany(t => t.GetNestedTypes())
                    .SelectMany(t => t.GetFields().Where(f => f.IsLiteral && f.FieldType == typeof(int)).Select(f => (id: (int)f.GetRawConstantValue(), name: t.Name.ToLowerInvariant() + "/" + f.Name)))
                    .GroupBy(p => p.id).ToDictionary(g => g.Key, g => g.First().name);
            return names ?? new Dictionary<int, string>();
        }

        internal static string GetName(int id) => Names().TryGetValue(id, out var n) ? n : null;

        internal static int GetId(string name) => Names().FirstOrDefault(p => p.Value == name).Key;

        internal static Stream Open(int id)
        {
            var name = GetName(id);
            var res = name == null ? null : App.GetManifestResourceNames().FirstOrDefault(r => r.StartsWith(name + ".", StringComparison.OrdinalIgnoreCase));
            return res == null ? null : App.GetManifestResourceStream(res);
        }
    }

    public sealed class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1;
        public LocaleList Locales { get; set; } = new LocaleList();

        internal static Configuration Device()
        {
            var c = CultureInfo.CurrentCulture.Name.Split('-');
            return new Configuration { Locales = new LocaleList(new Java.Util.Locale(c[0], c.Length > 1 ? c[c.Length - 1] : "")) };
        }

        public void SetToDefaults()
        {
            FontScale = 1;
            Locales = new LocaleList();
        }

        internal Configuration Merge(Configuration o) =>
            new Configuration { FontScale = o.FontScale, Locales = o.Locales.Size > 0 ? o.Locales : Locales };
    }

    public sealed class LocaleList : Java.Lang.Object
    {
        readonly Java.Util.Locale[] list;

        public LocaleList(params Java.Util.Locale[] list) => this.list = list;

        public int Size => list.Length;

        public Java.Util.Locale Get(int index) => index >= 0 && index < list.Length ? list[index] : null;
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> map = new Dictionary<string, object>();

        public bool ContainsKey(string key) => map.ContainsKey(key);
        public object Get(string key) => map.TryGetValue(key, out var v) ? v : null;
        internal void Put(string key, object value) => map[key] = value;
        public void PutString(string key, string value) => map[key] = value;
        public void PutInt(string key, int value) => map[key] = value;
        public string GetString(string key) => Get(key) as string;
        public int GetInt(string key, int defaultValue) => Get(key) is int i ? i : defaultValue;
        public ICollection<string> KeySet() => map.Keys;
    }

    public enum BuildVersionCodes
    {
        N = 24,
        O = 26,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// This always reports API level 33 here, while on a device it is the running Android
            /// version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";

        /// <summary>
        /// The folder is created under the data folder here, whereas Android only returns the path
        /// and leaves creating it to the app.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => Content.Context.Dir(Path.Combine("sdcard", type));
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;
        readonly System.Uri uri;

        /// <summary>
        /// A string that is not an absolute URI keeps its text but has a null scheme, path and
        /// query here, while Android's Uri.parse also reads the parts of relative URIs.
        /// </summary>
        Uri(string text)
        {
            this.text = text;
            System.Uri.TryCreate(text, UriKind.Absolute, out uri);
        }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath).AbsoluteUri);

        public string Scheme => uri?.Scheme;
        public string EncodedAuthority => uri?.Authority;
        public string EncodedPath => uri?.AbsolutePath;
        public string Path => uri == null ? null : System.Uri.UnescapeDataString(uri.AbsolutePath);
        public string LastPathSegment => Path?.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

        public string GetQueryParameter(string key) =>
            uri?.Query.TrimStart('?').Split('&').Select(p => p.Split(new[] { '=' }, 2))
                .Where(p => System.Uri.UnescapeDataString(p[0]) == key)
                .Select(p => p.Length > 1 ? System.Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "").FirstOrDefault();

        public override string ToString() => text;
    }
}

namespace Android.Util
{
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write('D', tag, msg);
        public static int Error(string tag, string msg) => Write('E', tag, msg);
        public static int Info(string tag, string msg) => Write('I', tag, msg);

        /// <summary>
        /// Lines go to standard error rather than logcat, and the return is the message's character
        /// count rather than the bytes written.
        /// </summary>
        static int Write(char level, string tag, string msg)
        {
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            return msg?.Length ?? 0;
        }
    }
}
