/*
 * Renders the signature drawn on signatureView as PNG bytes for the registration page, or gives
 * null when the pad is empty or rendering throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelveVel.Service;
using SignaturePad.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    public partial class RegisterPage : ContentPage
    {
        
        private async Task<byte[]> GetImage()
        {
            try
            {
                // With no points drawn, rendering is skipped and the method falls through to the
                // null result below.
                if (signatureView.Points.Count() > 0)
                {
                    var options = new ImageConstructionSettings()
                    {
                        StrokeColor = Color.Black,
                        BackgroundColor = Color.White,
                        StrokeWidth = 1
                    };

                    // The stream is disposed when this block ends, so its bytes are copied out
                    // fully before returning.
                    using (var stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, options))
                    {
                        var img = await ImageConverter.ReadFully(stream);
                        return img;
                    }
                }   

            }
            catch (Exception exception)
            {
                var e = exception.Message;
            }
            // Reached when nothing was drawn or any step above threw; callers get null either way.
            return await Task.Run<byte[]>(() =>
            {
                return (byte[])null;
            });
        }

    }
}
