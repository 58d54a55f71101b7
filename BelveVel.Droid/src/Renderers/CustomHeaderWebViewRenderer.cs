/*
 * Renders the shared CustomHeaderWebView on Android as a native WebView that loads its URL with an
 * Authorization header and exposes a JavaScript bridge named TQpay. OnElementChanged creates the
 * control when the base renderer has none. It removes the bridge and cleans up a replaced element,
 * then sets up JavaScript, zoom and scrollbars for the new one. After each page finishes loading,
 * JavascriptWebViewClient runs a script that defines four page functions forwarding to TQpay.
 * Dispose also asks the element to clean up.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using BelveVel.Models;
using BelveVel.Droid.Renderers;
using System.Collections.Generic;
using Android.Webkit;

using Android.Content;

using Android.Content.Res;

[assembly: ExportRenderer(typeof(CustomHeaderWebView), typeof(CustomHeaderWebViewRenderer))]
namespace BelveVel.Droid.Renderers
{
    public class CustomHeaderWebViewRenderer : WebViewRenderer
    {
        Context _localContext;
        const string JavascriptFunction_bindingAccountSuccess = "function bindingAccountSuccess(){TQpay.bindingAccountSuccess();}";
        const string JavascriptFunction_bindingAccountFail = "function bindingAccountFail(){TQpay.bindingAccountFail();}";
        const string JavascriptFunction_sendRedEnvelopeSuccess = "function sendRedEnvelopeSuccess(){TQpay.sendRedEnvelopeSuccess();}";
        const string JavascriptFunction_sendRedEnvelopeFail = "function sendRedEnvelopeFail(){TQpay.sendRedEnvelopeFail();}";
        /// <summary>
        /// All four definitions are joined into one script, so a single evaluation after page load
        /// defines every function; each function calls the same-named method on the TQpay object.
        /// </summary>
        const string JavascriptFunction = "function bindingAccountSuccess(){TQpay.bindingAccountSuccess();}" +
                                          "function bindingAccountFail(){TQpay.bindingAccountFail();}" +
                                          "function sendRedEnvelopeSuccess(){TQpay.sendRedEnvelopeSuccess();}" +
                                          "function sendRedEnvelopeFail(){TQpay.sendRedEnvelopeFail();}";
        public CustomHeaderWebViewRenderer(Context context) : base(context)
        {
            _localContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            var webView = Control;

            if (Control == null)
            {
                webView = new Android.Webkit.WebView(_localContext);
                SetNativeControl(webView);
            }

            // Runs when the renderer moves away from an element: the TQpay bridge is removed from
            // the native view and the old element is told to clean up.
            if (e.OldElement != null)
            {
                Control.RemoveJavascriptInterface("TQpay");
                var customWebView = e.OldElement as CustomHeaderWebView;
                customWebView.Cleanup();
            }
            if (e.NewElement != null)
            {
                // Add the Authorization header
                var headers = new Dictionary<string, string>
                {
                    { "Authorization", AppData.ViewURLAuthorization }
                };

                Control.Settings.JavaScriptEnabled = true;
                Control.Settings.BuiltInZoomControls = true;
                Control.Settings.SetSupportZoom(true);
                Control.ScrollBarStyle = Android.Views.ScrollbarStyles.OutsideOverlay;
                Control.ScrollbarFadingEnabled = false;

                Control.SetWebViewClient(new CustomWebViewClient(headers));

                // Only a URL source is loaded here, and the header dictionary goes with this
                // request; other source kinds are not loaded by this method.
                if (Element.Source is UrlWebViewSource url)
                {
                    Control.LoadUrl(url.Url, headers);
                }

                // The "javascript:" prefix is read by the JavaScript engine as a statement label,
                // so the function definitions still run when the string is evaluated.
                Control.SetWebViewClient(new JavascriptWebViewClient(this, $"javascript: {JavascriptFunction}"));
                // "TQpay" must match the object name used inside the injected functions and the
                // name removed when the element changes.
                Control.AddJavascriptInterface(new JSBridge(this), "TQpay");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var customWebView = Element as CustomHeaderWebView;
                customWebView.Cleanup();
            }

            base.Dispose(disposing);
        }
    }

    public class CustomWebViewClient : WebViewClient
    {
        public Dictionary<string, string> headers { get; set; }
        public CustomWebViewClient(Dictionary<string, string> requestHeaders)
        {
            this.headers = requestHeaders;
        }
    }

    /// <summary>
    /// Calls the FormsWebViewClient base first so Forms navigation handling still happens, then
    /// runs the given script in the finished page; the result callback is null, so the script's
    /// value is ignored.
    /// </summary>
    public class JavascriptWebViewClient : FormsWebViewClient
    {
        string _javascript;

        public JavascriptWebViewClient(CustomHeaderWebViewRenderer renderer, string javascript) : base(renderer)
        {
            _javascript = javascript;
        }
        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            base.OnPageFinished(view, url);
            view.EvaluateJavascript(_javascript, null);
        }
    }
}
