// Stand-in for Android.Views, Android.Widget and Android.Webkit from Mono.Android: a view tree inflated from the app's layouts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum SystemUiFlags
    {
        LayoutFullscreen = 0x400
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        Secure = 0x2000
    }

    public enum ScrollbarStyles
    {
        InsideOverlay = 0,
        OutsideOverlay = 0x2000000
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 0x40000000,
        AtMost = unchecked((int)0x80000000)
    }

    public interface ISurfaceHolder { }

    public partial class View : Java.Lang.Object
    {
        public View(Context context) => Context = context;

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewGroup Parent { get; internal set; }
        public ViewStates Visibility { get; set; }
        public StatusBarVisibility SystemUiVisibility { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public bool ScrollbarFadingEnabled { get; set; } = true;

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public virtual View FindViewById(int id) => Id == id ? this : null;

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
    }

    public partial class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index)
        {
            // A child that already has a parent throws a plain Java RuntimeException in this stub,
            // where Android throws IllegalStateException.
            if (child.Parent != null)
                throw new Java.Lang.RuntimeException("The specified child already has a parent.");
            child.Parent = this;
            children.Insert(index < 0 ? children.Count : index, child);
        }

        public void RemoveAllViews()
        {
            children.ForEach(c => c.Parent = null);
            children.Clear();
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);
    }

    public sealed class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        public Window(Context context) => DecorView = new Widget.FrameLayout(context);

        public View DecorView { get; }
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
    }

    public sealed class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        LayoutInflater(Context context) => this.context = context;

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root)
        {
            using (var s = Resources.Open(resource) ?? throw new Java.Lang.RuntimeException("Resources$NotFoundException: " + resource))
            {
                var view = Create(XElement.Load(s));
                root?.AddView(view);
                return root ?? view;
            }
        }

        View Create(XElement e)
        {
            var asm = typeof(View).Assembly;
            // A tag with no matching class falls back to FrameLayout here, and only the id, text
            // and visibility attributes are read; Android's inflater throws InflateException for
            // an unknown class and applies all the attributes.
            var type = asm.GetType("Android.Widget." + e.Name.LocalName) ?? asm.GetType("Android.Views." + e.Name.LocalName) ?? typeof(Widget.FrameLayout);
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)e.Attribute(A + "id");
            if (id != null)
                view.Id = Resources.GetId("id/" + id.Substring(id.IndexOf('/') + 1));
            if (view is Widget.TextView text)
                text.Text = (string)e.Attribute(A + "text");
            var visibility = (string)e.Attribute(A + "visibility");
            view.Visibility = visibility == "gone" ? ViewStates.Gone : visibility == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            foreach (var child in e.Elements())
                ((ViewGroup)view).AddView(Create(child));
            return view;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Bitmap ImageBitmap { get; private set; }
        public bool AdjustViewBounds { get; private set; }

        public void SetImageBitmap(Bitmap bm) => ImageBitmap = bm;
        public void SetImageResource(int resId) => ImageBitmap = BitmapFactory.DecodeResource(Context.Resources, resId);
        public void SetAdjustViewBounds(bool adjustViewBounds) => AdjustViewBounds = adjustViewBounds;
    }
}

namespace Android.Webkit
{
    using Android.Views;

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public sealed class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool SupportZoom { get; private set; } = true;

        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    // Loads the page over HTTP and shows its text and links as child views; scripts run calls to named functions and JavaScript interfaces.
    public partial class WebView : ViewGroup
    {
        static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
        readonly Dictionary<string, Java.Lang.Object> interfaces = new Dictionary<string, Java.Lang.Object>();
        readonly Dictionary<string, string> functions = new Dictionary<string, string>();
        WebViewClient client;

        public WebView(Context context) : base(context) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Html { get; private set; }

        public void SetWebViewClient(WebViewClient client) => this.client = client;

        public void LoadUrl(string url) => LoadUrl(url, null);

        public async void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            Url = url;
            var req = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
            foreach (var h in additionalHttpHeaders ?? new Dictionary<string, string>()) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
            string html;
            try { html = await (await http.SendAsync(req)).Content.ReadAsStringAsync(); }
            catch (Exception e) { html = e.Message; }
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (Url != url) return;
                Html = html;
                functions.Clear();
                RemoveAllViews();
                var body = Regex.Replace(html, @"(?s)<(script|style|head)\b.*?</\1>", "");
                foreach (var part in Regex.Split(body, @"(?s)(<a\b[^>]*>.*?</a>)"))
                {
                    var text = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(part, "<[^>]*>", " "), @"\s+", " ")).Trim();
                    var href = Regex.Match(part, @"^<a\b[^>]*href=""([^""]*)""").Groups[1].Value;
                    if (text.Length == 0) continue;
                    if (part.StartsWith("<a")) { var b = new Widget.Button(Context) { Text = text }; b.Click += (s, e) => Follow(System.Net.WebUtility.HtmlDecode(href)); AddView(b); }
                    else AddView(new Widget.TextView(Context) { Text = text });
                }
                client?.OnPageFinished(this, url);
            });
        }

        void Follow(string href)
        {
            if (href.StartsWith("javascript:")) Run(href.Substring(11));
            else LoadUrl(new Uri(new Uri(Url), href).ToString());
        }

        public void AddJavascriptInterface(Java.Lang.Object @object, string name) => interfaces[name] = @object;
        public void RemoveJavascriptInterface(string name) => interfaces.Remove(name);

        public void EvaluateJavascript(string script, IValueCallback resultCallback)
        {
            Run(script.Trim().StartsWith("javascript:") ? script.Trim().Substring(11) : script);
            // The callback always receives null here, whereas Android passes the script's result
            // as a JSON string.
            resultCallback?.OnReceiveValue(null);
        }

        /// <summary>
        /// Only parameterless function declarations and parameterless calls to them or to interface
        /// objects are understood, and all other script text is ignored; this also runs whether or
        /// not Settings.JavaScriptEnabled is set, where Android runs no script while JavaScript is
        /// disabled.
        /// </summary>
        void Run(string script)
        {
            const string fn = @"function\s+(\w+)\s*\(\)\s*\{([^}]*)\}";
            foreach (Match m in Regex.Matches(script, fn)) functions[m.Groups[1].Value] = m.Groups[2].Value;
            foreach (Match m in Regex.Matches(Regex.Replace(script, fn, ""), @"(?:(\w+)\.)?(\w+)\s*\(\)"))
                if (!m.Groups[1].Success && functions.TryGetValue(m.Groups[2].Value, out var body)) Run(body);
                else if (m.Groups[1].Success && interfaces.TryGetValue(m.Groups[1].Value, out var o)) o.GetType().GetMethod(m.Groups[2].Value, Type.EmptyTypes)?.Invoke(o, null);
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}
