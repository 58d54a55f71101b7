/*
 * Declares a Xamarin.Forms view whose bindable Camera property selects a CameraOptions value and
 * defaults to CameraOptions.Rear; no layout or drawing code is defined here.
 */
using BelveVel.Models;

using Xamarin.Forms;

namespace BelveVel.Service
{
    public class CameraPreview : View
    {
        /// <summary>
        /// Backing store for Camera; bindings and styles read and write through this property.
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
    }
}
