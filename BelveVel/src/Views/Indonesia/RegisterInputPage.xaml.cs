/*
 * Wires a signature pad page to its Indonesian registration view model. When the binding context
 * is set, the page gives the view model a callback that renders the pad's strokes as PNG bytes,
 * along with a reference to the page's scroll view. The view model calls the callback on demand,
 * so the image reflects whatever has been drawn at that moment.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using BelveVel.ViewModels.Indonesia;
using SignaturePad.Forms;
using System;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterInputPage : ContentPage
    {
        public RegisterInputPage()
        {
            Analytics.TrackEvent("IDRRegisterInputPage Start");
            InitializeComponent();
        }

        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The cast throws if the binding context is some other type; a null context just skips
            // the wiring.
            var bindingContext = (RegisterInputPageViewModel)BindingContext;
            if (bindingContext == null)
                return;
            // Resolves to null when nothing has been drawn or rendering throws, so callers must
            // check for null rather than catch.
            bindingContext.SignatureFromStream = async () => {
                try
                {
                    if (signatureView.Points.Count() > 0) { 
                        var signStreamSetting = new ImageConstructionSettings()
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1
                        };
                        // Draws black one-pixel strokes on a white background; the stream is
                        // disposed once its bytes are copied.
                        using (var signatureStream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, signStreamSetting))
                        {
                            return await BelveVel.Service.ImageConverter.ReadFully(signatureStream);
                        }
                    }
                }
                catch (Exception c)
                {
                    var l = c.Message;
                }
                return await Task.Run<byte[]>(() => { return (byte[])null; });
            };
            

            bindingContext.scrollView = ScrollView1;
        }

        /// <summary>
        /// Does the same rendering as the callback above, with the same null result for an empty
        /// pad or an exception.
        /// </summary>
        async Task<byte[]> ReadFully()
        {
            try
            {
                if (signatureView.Points.Count() > 0)
                {
                    ImageConstructionSettings disabled = new ImageConstructionSettings()
                    {
                        StrokeColor = Color.Black,
                        BackgroundColor = Color.White,
                        StrokeWidth = 1
                    };
                    using (Stream signatureStream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, disabled))
                        return await BelveVel.Service.ImageConverter.ReadFully(signatureStream);
                }
            }
            catch (Exception c)
            {
                var l = c.Message;
            }
            return await Task.Run<byte[]>(() => { return (byte[])null; });
        }
    }
}
