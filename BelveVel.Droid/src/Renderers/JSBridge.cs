/*
 * Exposes parameterless methods that forward web-page callbacks to the renderer's
 * CustomHeaderWebView element, either by name through InvokeAction or by a direct call.
 */
using System;
using BelveVel.Models;

namespace BelveVel.Droid.Renderers
{
    public class JSBridge : Java.Lang.Object
    {
        /// <summary>
        /// Held weakly so the bridge does not keep the renderer alive; once the renderer is
        /// collected, View is null and every call does nothing.
        /// </summary>
        readonly WeakReference<CustomHeaderWebViewRenderer> renderer;

        public JSBridge(CustomHeaderWebViewRenderer renderer) => this.renderer = new WeakReference<CustomHeaderWebViewRenderer>(renderer);

        CustomHeaderWebView View => renderer.TryGetTarget(out var r) ? r.Element as CustomHeaderWebView : null;

        public void bindingAccountSuccess() => View?.InvokeAction(nameof(bindingAccountSuccess));
        public void bindingAccountFail() => View?.bindingAccountFail();
        public void sendRedEnvelopeSuccess() => View?.InvokeAction(nameof(sendRedEnvelopeSuccess));
        public void sendRedEnvelopeFail() => View?.bindingAccountFail();
    }
}
