/*
 * Code-behind for a Vietnam registration input page that logs an analytics event when created and,
 * once a view model is bound, gives it a delegate and the page's scroll view. The delegate renders
 * the drawn signature as PNG bytes and returns null when nothing is drawn or rendering fails.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using SignaturePad.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Vietnam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterInputPage : ContentPage
    {
        public RegisterInputPage()
        {
            Analytics.TrackEvent("VNDRegisterInputPage Start");
            InitializeComponent();
        }



        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var vm = (ViewModels.Vietnam.RegisterInputPageViewModel)BindingContext;
            // A null context skips the wiring; any other non-matching type makes the cast above
            // throw.
            if (vm == null)
                return;

            vm.SignatureFromStream = async () =>
            {
                try
                {
                    // An empty pad has no points, so no image is rendered.
                    if (signatureView.Points.Count() > 0)
                    {

                        var image = new ImageConstructionSettings
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1,
                        };

                        var stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, image);

                        // The stream is disposed once its bytes are copied out.
                        using (stream)
                        {
                            return await ImageConverter.ReadFully(stream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _ = ex.Message;
                }

                // Reached on an empty pad or after a caught exception, so the caller gets null
                // instead of image bytes.
                return await Task.Run<byte[]>(() => { return (byte[])null; });
            };

            vm.scrollView = ScrollView1;
        }
    }
}
