// Stand-in for the Android platform's side of Xamarin.Forms: the services Forms.Init sets and the main-thread loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Alerts, action sheets and prompts are never shown here: each becomes one of these and waits
    /// in Dialogs until SetResult answers it, where Forms on Android opens a native dialog.
    /// </summary>
    public sealed class OpenDialog
    {
        public Page Page { get; internal set; }
        public object Arguments { get; internal set; }
        public string Title => (Arguments as AlertArguments)?.Title ?? (Arguments as ActionSheetArguments)?.Title ?? (Arguments as PromptArguments)?.Title;
        public string Message => (Arguments as AlertArguments)?.Message ?? (Arguments as PromptArguments)?.Message;
        public string Text { get; set; }

        public IReadOnlyList<string> Buttons
        {
            get
            {
                var b = new List<string>();
                if (Arguments is AlertArguments a) b.AddRange(new[] { a.Accept, a.Cancel });
                else if (Arguments is ActionSheetArguments s) { b.Add(s.Destruction); b.AddRange(s.Buttons ?? new string[0]); b.Add(s.Cancel); }
                else if (Arguments is PromptArguments p) b.AddRange(new[] { p.Accept, p.Cancel });
                return b.Where(x => x != null).ToList();
            }
        }

        // A null button is Android's back key: the dialog is cancelled.
        public void SetResult(string button)
        {
            HostPlatform.Dialogs.Remove(this);
            if (Arguments is AlertArguments a) a.SetResult(button != null && button == a.Accept);
            else if (Arguments is ActionSheetArguments s) s.SetResult(button ?? s.Cancel);
            else if (Arguments is PromptArguments p) p.SetResult(button != null && button == p.Accept ? Text ?? p.InitialValue ?? "" : null);
        }
    }

    public static class HostPlatform
    {
        static readonly object key = new object();
        static bool initialized, started, visibleBusy;
        static List<Page> visible = new List<Page>();
        static readonly Dictionary<VisualElement, IVisualElementRenderer> renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
        static global::Android.Content.Context context;

        static string dataDir;

        public static string DataDir
        {
            get => dataDir ?? (dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BelveVel"));
            set => dataDir = value;
        }
        public static MainLoop Loop { get; } = new MainLoop();
        public static Application Application { get; private set; }
        public static List<OpenDialog> Dialogs { get; } = new List<OpenDialog>();
        public static OpenDialog Dialog => Dialogs.LastOrDefault();
        public static List<Uri> OpenedUris { get; } = new List<Uri>();
        public static bool QuitRequested { get; private set; }
        /// <summary>
        /// The size is fixed at 411 by 821 unless a caller sets it, while on a device it comes from
        /// the display.
        /// </summary>
        public static Size ScreenSize { get; set; } = new Size(411, 821);
        public static Func<IEnumerable<Page>> Overlays { get; set; }

        public static void Init(global::Android.Content.Context context)
        {
            if (Loop.Thread == null) Loop.Attach();
            HostPlatform.context = context;
            // Personal (the app's files folder on Android) is the data folder.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataDir);
            if (initialized) return;
            initialized = true;
            Directory.CreateDirectory(DataDir);
            LoadReferences(context?.GetType().Assembly ?? Assembly.GetCallingAssembly(), new HashSet<string>());
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertiesStore>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            MessagingCenter.Subscribe<Page, AlertArguments>(key, Page.AlertSignalName, (p, a) => Open(p, a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(key, Page.ActionSheetSignalName, (p, a) => Open(p, a));
            MessagingCenter.Subscribe<Page, PromptArguments>(key, Page.PromptSignalName, (p, a) => Open(p, a));
            Loop.Idle += Refresh;
        }

        static void LoadReferences(Assembly a, HashSet<string> seen)
        {
            foreach (var n in a.GetReferencedAssemblies())
            {
                if (n.Name.StartsWith("System") || n.Name.StartsWith("Microsoft") || n.Name == "netstandard" || n.Name == "mscorlib" || !seen.Add(n.Name)) continue;
                try { LoadReferences(Assembly.Load(n), seen); } catch (Exception) { }
            }
        }

        static void Open(Page page, object args) => Dialogs.Add(new OpenDialog { Page = page, Arguments = args });

        public static void LoadApplication(Application application)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            Dialogs.Clear();
            started = false;
        }

        public static void OnResume()
        {
            if (Application == null) return;
            if (!started) { started = true; Application.SendStart(); }
            else Application.SendResume();
        }

        public static void OnPause() => Application?.SendSleep();

        // Android's back key: closes the open dialog, else the visible page handles it; false lets the activity finish.
        public static bool SendBackPressed()
        {
            if (Dialog != null) { Dialog.SetResult(null); return true; }
            var top = Overlays?.Invoke()?.LastOrDefault() ?? RootPage;
            return top != null && top.SendBackButtonPressed();
        }

        public static Page RootPage
        {
            get
            {
                var main = Application?.MainPage;
                return main?.Navigation.ModalStack.LastOrDefault() ?? main;
            }
        }

        public static IReadOnlyList<Page> VisiblePages
        {
            get
            {
                var chain = new List<Page>();
                for (var p = RootPage; p != null && !chain.Contains(p); p = Inner(p)) chain.Add(p);
                return chain;
            }
        }

        public static Page CurrentPage => VisiblePages.LastOrDefault();

        static Page Inner(Page p)
        {
            if (p is NavigationPage n) return n.CurrentPage;
            if (p is FlyoutPage f) return f.IsPresented ? f.Flyout : f.Detail;
            if (p is IPageContainer<Page> c) return c.CurrentPage;
            return null;
        }

        // What the renderers do on a phone after each change: enable the shown elements, lay out the root, send Appearing/Disappearing.
        public static void Refresh()
        {
            if (visibleBusy || Application == null) return;
            visibleBusy = true;
            try
            {
                var now = VisiblePages.ToList();
                var overlays = Overlays?.Invoke()?.ToList() ?? new List<Page>();
                now.AddRange(overlays.Where(o => !now.Contains(o)));
                var seen = new HashSet<VisualElement>();
                foreach (var p in Application.MainPage == null ? now : now.Concat(Application.MainPage.Navigation.ModalStack).Append(Application.MainPage))
                    Enable(p, seen);
                foreach (var v in renderers.Keys.Where(k => !seen.Contains(k)).ToList()) { renderers[v].Dispose(); renderers.Remove(v); }
                var root = RootPage;
                var size = new Rectangle(0, 0, ScreenSize.Width, ScreenSize.Height);
                foreach (var r in new[] { root }.Concat(overlays))
                    if (r != null && r.Bounds != size)
                        try { r.Layout(size); } catch (Exception e) { Console.Error.WriteLine("[layout] " + e.Message); }
                var old = visible;
                visible = now;
                foreach (var p in old.AsEnumerable().Reverse().Where(p => !now.Contains(p))) ((IPageController)p).SendDisappearing();
                foreach (var p in now.Where(p => !old.Contains(p))) ((IPageController)p).SendAppearing();
            }
            finally { visibleBusy = false; }
        }

        public static IVisualElementRenderer GetRenderer(VisualElement e) => e != null && renderers.TryGetValue(e, out var r) ? r : null;

        // Elements in the app's page tree get their registered renderer (created once, disposed when the element leaves the tree).
        static void Enable(Element e, HashSet<VisualElement> seen)
        {
            if (e is VisualElement v && seen.Add(v))
            {
                if (!v.IsPlatformEnabled) v.IsPlatformEnabled = true;
                if (!renderers.ContainsKey(v) && Registrar.Registered.GetHandlerType(v.GetType()) is Type t && typeof(IVisualElementRenderer).IsAssignableFrom(t))
                    (renderers[v] = (IVisualElementRenderer)Activator.CreateInstance(t, context)).SetElement(v);
            }
            foreach (var c in ((IElementController)e).LogicalChildren.ToList()) Enable(c, seen);
        }

        sealed class PlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !Loop.IsMainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// This is always Light here, whereas on Android it follows the system's dark-mode
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Loop.Post(action);
            public Ticker CreateTicker() => new LoopTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = System.Security.Cryptography.MD5.Create())
                    return string.Concat(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            // Android's sizes in sp for Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => new double[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var r = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return r.IsSuccessStatusCode ? await r.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStore();
            /// <summary>
            /// The URI is only recorded here, while Forms on Android starts an activity to view it.
            /// </summary>
            public void OpenUriAction(Uri uri) { lock (OpenedUris) OpenedUris.Add(uri); }

            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                Loop.PostDelayed(interval, () => { if (callback()) StartTimer(interval, callback); });

            public void QuitApplication() => QuitRequested = true;

            // No native views here: a size from the text and font, as an Android widget would measure it.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                var t = view.GetType();
                var text = (t.GetProperty("Text")?.GetValue(view) as string) ?? (t.GetProperty("Placeholder")?.GetValue(view) as string) ?? "";
                var fs = t.GetProperty("FontSize")?.GetValue(view) is double d && d > 0 ? d : 14;
                double pad = view is Label ? 0 : 16, w = text.Length * fs * 0.55 + pad * 2;
                if (text.Length == 0 && !(view is InputView)) return new SizeRequest(new Size(40, 40));
                if (!double.IsInfinity(widthConstraint) && w > widthConstraint && widthConstraint > 0) w = widthConstraint;
                var lines = Math.Max(1, Math.Ceiling(text.Length * fs * 0.55 / Math.Max(1, w - pad * 2)));
                var h = Math.Max(view is InputView || view is Button ? 48 : 0, lines * fs * 1.3 + pad);
                return new SizeRequest(new Size(w, h), new Size(Math.Min(w, 40), h));
            }
        }

        /// <summary>
        /// Ticks are posted every 16 ms on the main loop here, not driven by display frames as on
        /// Android.
        /// </summary>
        sealed class LoopTicker : Ticker
        {
            bool on;
            protected override void EnableTimer() { if (!on) { on = true; Tick(); } }
            protected override void DisableTimer() => on = false;
            void Tick() => Loop.PostDelayed(TimeSpan.FromMilliseconds(16), () => { if (on) { SendSignals(); Tick(); } });
        }

        sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(ScreenSize.Width * ScalingFactor, ScreenSize.Height * ScalingFactor);
            public override Size ScaledScreenSize => ScreenSize;
            /// <summary>
            /// The density is fixed here, whereas on a device it is read from the display metrics.
            /// </summary>
            public override double ScalingFactor => 2.625;
        }

        public sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// The font sizes are fixed here, while Forms on Android builds these styles from the
            /// theme's text appearances.
            /// </summary>
            public IResourceDictionary GetSystemResources()
            {
                var d = new ResourceDictionary();
                void Add(string k, double size) => d[k] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
                Add(Device.Styles.TitleStyleKey, 24);
                Add(Device.Styles.SubtitleStyleKey, 16);
                Add(Device.Styles.BodyStyleKey, 16);
                Add(Device.Styles.CaptionStyleKey, 12);
                Add(Device.Styles.ListItemTextStyleKey, 16);
                Add(Device.Styles.ListItemDetailTextStyleKey, 14);
                return d;
            }
        }

        // Application.Properties in the app's data folder, as Forms keeps them on a phone.
        public sealed class PropertiesStore : IDeserializer
        {
            static string FilePath => Path.Combine(DataDir, "PropertyStore.forms");
            static DataContractSerializer Serializer => new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                IDictionary<string, object> result = null;
                try
                {
                    if (File.Exists(FilePath))
                        using (var s = File.OpenRead(FilePath))
                            result = (IDictionary<string, object>)Serializer.ReadObject(s);
                }
                catch (Exception e) { Console.Error.WriteLine("[properties] " + e.Message); }
                return Task.FromResult(result);
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                lock (key)
                    try
                    {
                        Directory.CreateDirectory(DataDir);
                        var tmp = FilePath + ".tmp";
                        using (var s = File.Create(tmp))
                            Serializer.WriteObject(s, new Dictionary<string, object>(properties));
                        File.Copy(tmp, FilePath, true);
                        File.Delete(tmp);
                    }
                    catch (Exception e) { Console.Error.WriteLine("[properties] could not save: " + e.Message); }
                return Task.CompletedTask;
            }
        }

        sealed class AppStore : IIsolatedStorageFile
        {
            static string P(string path) => Path.Combine(DataDir, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(P(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(P(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(P(path), mode, access, share));
        }
    }
}
