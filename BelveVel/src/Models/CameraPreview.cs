/*
 * A Xamarin.Forms view that exposes a bindable Camera setting, defaulting to CameraOptions.Rear,
 * and declares a callback delegate type and event. The class holds only this setting and these
 * declarations.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BelveVel.Models
{
    public class CameraPreview : View
    {
        /// <summary>
        /// Registered under the name "Camera", so XAML bindings and styles use that name; an unset
        /// view reports Rear.
        /// </summary>
        public static readonly BindableProperty CameraProperty = BindableProperty.Create(
                propertyName: "Camera",
                returnType: typeof(CameraOptions),
                declaringType: typeof(CameraPreview),
                defaultValue: CameraOptions.Rear);

        public CameraOptions Camera
        {
            get { return (CameraOptions)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        public delegate void CallbackEventHandler(byte[] b);

       

        /// <summary>
        /// Declared as a plain EventHandler rather than with CallbackEventHandler, and nothing in
        /// this class raises it.
        /// </summary>
        public event EventHandler Callback;
    }
}
