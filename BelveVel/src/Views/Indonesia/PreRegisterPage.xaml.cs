/*
 * Supplies the pre-registration view model with page-side helpers once the binding context is set.
 * It gets a callback that renders the drawn signature to PNG bytes, and a reference to the page's
 * scroll view. The callback returns null when nothing has been drawn or when rendering throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using BelveVel.ViewModels.Indonesia;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreRegisterPage : ContentPage
    {
        public PreRegisterPage()
        {
            Analytics.TrackEvent("IDRPreRegisterPage Start");
            InitializeComponent();
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The cast throws if the BindingContext is of another type, and this runs on every
            // BindingContext change, so the delegate and scroll view are reassigned each time; a
            // null context is skipped.
            PreRegisterPageViewModel viewModel = (PreRegisterPageViewModel)BindingContext;
            if (viewModel == null)
                return;
            viewModel.SignatureFromStream = (Func<Task<byte[]>>)(async () =>
            {
                try
                {
                    // An empty pad gives null rather than a blank image.
                    if (signatureView.Points.Count() > 0)
                    {
                        var settings = new SignaturePad.Forms.ImageConstructionSettings
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1,
                        };

                        // Strokes are drawn black at width 1 on white, and the stream is disposed
                        // once its bytes are read.
                        using (var stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, settings))
                        {
                            return await ImageConverter.ReadFully(stream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var m = ex.Message;

                }

                // This is reached with no points or after a caught exception, and either way the
                // caller receives null.
                return await Task.Run<byte[]>(() => (byte[])null);
            });

            viewModel.scrollView = ScrollView1;
        }
    }
}
