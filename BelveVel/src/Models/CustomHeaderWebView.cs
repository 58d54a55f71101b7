/*
 * A WebView that carries two bindable strings, a header value and an address, plus one registered
 * string callback. The invoke methods pass data to that callback, and the back-page variants first
 * set AppData.JsPageActive to BackPage so the callback can read it. Cleanup clears the callback
 * reference.
 */
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class CustomHeaderWebView : WebView
    {
        /// <summary>
        /// Bindable with a null default and no change handlers, so setting it only stores the value
        /// for whatever reads it.
        /// </summary>
        public static readonly BindableProperty CustomHeaderValueProperty =
            BindableProperty.Create(nameof(CustomHeaderValue), typeof(string), typeof(CustomHeaderWebView), null,
                propertyChanging: null, propertyChanged: null, validateValue: null);

        /// <summary>
        /// A string address kept in its own bindable property, separate from the base WebView's
        /// Source.
        /// </summary>
        public static readonly BindableProperty UriProperty =
            BindableProperty.Create(nameof(Uri), typeof(string), typeof(CustomHeaderWebView), null,
                propertyChanging: null, propertyChanged: null, validateValue: null);
        public string CustomHeaderValue
        {
            get { return (string)GetValue(CustomHeaderValueProperty); }
            set { SetValue(CustomHeaderValueProperty, value); }
        }
        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }
        /// <summary>
        /// Only one callback is held; each RegisterAction replaces the previous one.
        /// </summary>
        System.Action<string> action = null;

        // Register the callback
        public void RegisterAction(System.Action<string> callback)
        {
            action = callback;
        }

        //In order to avoid the circular reference
        public void Cleanup()
        {
            action = null;
        }

        //Triggers the callback
        public void InvokeAction(string data)
        {
            // Null data is ignored, but an empty string is still passed on to the callback.
            if (action == null || data == null)
            {
                return;
            }
            action.Invoke(data);
        }

        /// <summary>
        /// 回到首頁
        /// </summary>
        /// <param name="data"></param>
        public void InvokeActionBackPage(string data)
        {
            if (action == null || data == null)
            {
                return;
            }
            // The flag is set before the callback runs so the callback sees BackPage, and nothing
            // here resets it afterwards.
            AppData.JsPageActive = JsPageActive.BackPage;
            action.Invoke(data);
        }

        /// <summary>
        /// 報錯回首頁
        /// </summary>
        public void bindingAccountFail()
        {
            if (action == null)
            {
                return;
            }
            AppData.JsPageActive = JsPageActive.BackPage;
            // Unlike the other invoke methods, this one takes no data and always passes an empty
            // string.
            action.Invoke("");
        }
    }
}
