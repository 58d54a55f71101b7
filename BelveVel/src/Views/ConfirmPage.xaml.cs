/*
 * Shows a signature pad and gives its view model a delegate that renders the drawn strokes as PNG
 * bytes. Each non-null binding context is cast to ConfirmPageViewModel and its SignatureFromStream
 * is replaced.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using BelveVel.ViewModels;
using SignaturePad.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmPage : ContentPage
    {
        public ConfirmPage()
        {
            Analytics.TrackEvent("ConfirmPage Start");
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // An unbound page has no view model to receive the delegate.
            if (BindingContext == null)
                return;
            ((ConfirmPageViewModel)BindingContext).SignatureFromStream = async () =>
            {
                try
                {
                    // An empty pad skips rendering and falls through to the null result.
                    if (signatureView.Points.Count() > 0)
                    {
                        ImageConstructionSettings settings = new ImageConstructionSettings
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1
                        };

                        // Renders black one-unit strokes on white as PNG, then reads the stream
                        // fully into bytes.
                        using (Stream stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, settings))
                        {
                            return await ImageConverter.ReadFully(stream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
                // Reached for an empty pad or when rendering throws, so callers get null instead
                // of an image.
                return await Task.Run<byte[]>(() =>
                {
                    return (byte[])null;
                });
            };
        }
    }
}
