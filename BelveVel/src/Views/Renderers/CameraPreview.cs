/*
 * View with two bindable properties, a camera choice and a command, both bound two-way so values
 * set on the view flow back to the bound source.
 */
using Prism.Commands;
using BelveVel.Models;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms;

namespace BelveVel.Views.Renderers
{
    public class CameraPreview : View
    {
        /// <summary>
        /// Defaults to CameraOptions.Rear when nothing is bound.
        /// </summary>
        public static readonly BindableProperty CameraProperty =
            BindableProperty.Create(nameof(Camera),
                typeof(CameraOptions),
                typeof(CameraPreview),
                CameraOptions.Rear, BindingMode.TwoWay);

        public CameraOptions Camera
        {
            get => (CameraOptions)GetValue(CameraProperty);
            set => SetValue(CameraProperty, value);
        }

        /// <summary>
        /// Defaults to null, so code reading Command must handle its absence before executing it.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command),
                typeof(DelegateCommand),
                typeof(CameraPreview),
                null, BindingMode.TwoWay);
        
        public DelegateCommand Command
        {
            get => (DelegateCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
