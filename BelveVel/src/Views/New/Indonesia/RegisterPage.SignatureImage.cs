/*
 * Renders the signature drawn on this page's signature pad as black strokes on a white PNG and
 * returns its bytes, or null when nothing was drawn or rendering throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SignaturePad.Forms;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Stream = System.IO.Stream;

namespace BelveVel.Views.New.Indonesia
{
	public partial class RegisterPage : ContentPage
    {
        private async Task<byte[]> GetSignatureImageAsync()
        {
            try
            {
                // An empty pad has no points, so no image is rendered and control falls through to
                // the null return.
                if (signatureView.Points.Count() > 0)
                {
                    ImageConstructionSettings settings = new ImageConstructionSettings
                    {
                        StrokeColor = Color.Black,
                        BackgroundColor = Color.White,
                        StrokeWidth = 1f
                    };
                    Stream imageStream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, settings);
                    // The finally block disposes the stream whether or not reading it completes.
                    try
                    {
						return await BelveVel.Service.ImageConverter.ReadFully(imageStream);
                    }
                    finally
                    {
                        if (imageStream != null)
                        {
                            imageStream.Dispose();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is discarded here, so callers see only the null result.
                _ = ex.Message;
            }
            return await Task.Run<byte[]>(() => (byte[])null);
        }
    }
}
