/*
 * Renders the signature drawn on the register page as PNG bytes, giving null when nothing was
 * drawn or the export throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelveVel.Service;
using BelveVel.ViewModels.New.Vietnam;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Vietnam
{
public partial class RegisterPage : ContentPage
{
	public RegisterPage ()
	{
		// Builds the XAML controls, including signatureView, which the export method reads.
		InitializeComponent ();
	}

    async Task<byte[]> ExportImageToBase64()
    {
        try
        {
            var numPoint = signatureView.Points.Count();
            // With no points, no image is built and the method falls through to return null.
            if (numPoint > 0)
            {
                var imageSetting = new SignaturePad.Forms.ImageConstructionSettings
                {
                    StrokeColor = Color.Black,
                    BackgroundColor = Color.White,
                    StrokeWidth = 1,
                };
                // Strokes are drawn black, one unit wide, on white.
                using var image = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, imageSetting);

                return await image.ReadFully();
            }
        }
        catch (Exception ex)
        {
            // The message is only kept in a local, so any failure also ends in a null result.
            var err = ex.Message;
        }
        return await Task.Run<byte[]>(() => 
        {
            return (byte[])null;
        });
    }
}
}
