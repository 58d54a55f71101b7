// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity, app links and the renderer bases the head derives from.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Context = global::Android.Content.Context;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, global::Android.OS.Bundle bundle)
        {
            HostPlatform.Init(activity);
            IsInitialized = true;
        }

        public static void SetFlags(params string[] flags) => Device.SetFlags(flags);
    }

    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        protected void LoadApplication(Application application) => HostPlatform.LoadApplication(application);

        protected override void OnResume()
        {
            base.OnResume();
            HostPlatform.OnResume();
        }

        protected override void OnPause()
        {
            HostPlatform.OnPause();
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            if (!HostPlatform.SendBackPressed()) base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        global::Android.Views.View View { get; }
        void SetElement(VisualElement element);
    }

    public abstract class VisualElementRenderer<TElement> : IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) { Context = context; }

        public Context Context { get; }
        public TElement Element { get; private set; }
        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(TElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        /// <summary>
        /// This gives null here, whereas a Forms renderer on Android is itself an Android view and
        /// returns itself.
        /// </summary>
        public virtual global::Android.Views.View View => null;
        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : class
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }
        public override global::Android.Views.View View => Control as global::Android.Views.View;

        /// <summary>
        /// The control is only stored here, while Forms on Android also adds it as the renderer's
        /// child view.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;
    }

    public class WebViewRenderer : ViewRenderer<Xamarin.Forms.WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }
    }

    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        public FormsWebViewClient(WebViewRenderer renderer) { Renderer = renderer; }

        protected WebViewRenderer Renderer { get; }
    }

    public class ScrollViewRenderer : IDisposable
    {
        public ScrollViewRenderer(Context context) { Context = context; }

        public Context Context { get; }
        public VisualElement Element { get; private set; }
        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(old, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) => ElementChanged?.Invoke(this, e);

        /// <summary>
        /// Nothing here calls this, whereas on Android the view system calls it when the scroll
        /// view's size changes.
        /// </summary>
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        public void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }
    }
}

namespace Xamarin.Forms.Platform.Android.AppLinks
{
    public class AndroidAppLinks : IAppLinks
    {
        public static AndroidAppLinks Current { get; private set; }
        public List<IAppLinkEntry> Links { get; } = new List<IAppLinkEntry>();

        public static void Init(global::Android.App.Activity activity) => Current = Current ?? new AndroidAppLinks();

        public void RegisterLink(IAppLinkEntry appLink) { DeregisterLink(appLink); Links.Add(appLink); }
        public void DeregisterLink(IAppLinkEntry appLink) => Links.RemoveAll(l => l.AppLinkUri == appLink.AppLinkUri);
        public void DeregisterLink(Uri appLinkUri) => Links.RemoveAll(l => l.AppLinkUri == appLinkUri);
    }
}
