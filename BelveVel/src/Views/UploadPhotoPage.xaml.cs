/*
 * Connects the signature pad on this page to its view model. Whenever a binding context is set,
 * the page gives the view model a delegate that renders the drawn signature as PNG bytes, or null
 * when nothing is drawn or rendering fails. GetSignatureBytesAsync repeats the same rendering
 * steps as a private method.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading;
using Prism.Navigation;
using BelveVel.Models;
using BelveVel.Service;
using BelveVel.ViewModels;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Color = Xamarin.Forms.Color;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadPhotoPage : ContentPage
    {
        public UploadPhotoPage()
        {
            // An analytics event is recorded before the XAML controls are built.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("UploadPhotoPage Start");
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context happens while the page is unbound; assigning the delegate then would
            // throw a cast or null error.
            if (this.BindingContext == null)
                return;
            ((UploadPhotoPageViewModel)this.BindingContext).SignatureFromStream = async () =>
            {
                try
                {

                    // An empty pad has no points, so the delegate skips rendering and returns
                    // null.
                    if (signatureView.Points.Count() > 0)
                    {
                        // Renders black strokes one unit wide on a white background, whatever
                        // colours the pad shows on screen.
                        var image = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, new ImageConstructionSettings()
                        {
                            StrokeColor = Xamarin.Forms.Color.Black,
                            BackgroundColor = Xamarin.Forms.Color.White,
                            StrokeWidth = 1
                        });
                        using (image)
                        {

                            // The stream is fully read into a byte array before the using block
                            // disposes it.
                            return await ImageConverter.ReadFully(image);

                        }
                    }
                }
                catch (Exception ex)
                {
                    // The message is captured but not used, so any failure falls through to the
                    // null result below.
                    var err = ex.Message;
                }
                return await System.Threading.Tasks.Task.Run(() =>
                {
                    return null as byte[];
                });
            };
        }

        /// <summary>
        /// Same checks, settings and null result as the delegate set in OnBindingContextChanged.
        /// </summary>
        private async Task<byte[]> GetSignatureBytesAsync()
        {
            try
            {
                if (signatureView.Points.Count() > 0)
                {
                    var settings = new ImageConstructionSettings()
                    {
                        StrokeColor = Xamarin.Forms.Color.Black,
                        BackgroundColor = Xamarin.Forms.Color.White,
                        StrokeWidth = 1
                    };
                    using (var stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, settings))
                    {
                        return await ImageConverter.ReadFully(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
            }
            return await System.Threading.Tasks.Task.Run(() =>
            {
                return null as byte[];
            });
        }
    }
}
