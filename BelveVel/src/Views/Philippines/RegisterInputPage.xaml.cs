/*
 * Registration page that, once its binding context is set, gives its view model a delegate
 * returning the drawn signature as PNG bytes, plus a reference to the page's scroll view. The view
 * model calls the delegate when it needs the signature, getting null if nothing was drawn or
 * rendering threw.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using BelveVel.ViewModels.Philippines;
using SignaturePad.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterInputPage : ContentPage
    {
        public RegisterInputPage()
        {
            // The event is recorded on every construction, before the XAML is loaded.
            Analytics.TrackEvent("PHPRegisterInputPage Start");
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The cast throws if the binding context is set to anything other than
            // RegisterInputPageViewModel; a null context leaves viewModel null and is skipped.
            RegisterInputPageViewModel viewModel = (RegisterInputPageViewModel)this.BindingContext;
            if (viewModel == null)
                return;

            // The delegate is reassigned on each binding context change and reads the signature
            // pad only when invoked.
            viewModel.SignatureFromStream = async () =>
            {
                try
                {
                    // An empty pad falls through to the null result instead of producing a blank
                    // image.
                    if (signatureView.Points.Count() > 0)
                    {

                        ImageConstructionSettings settings = new ImageConstructionSettings
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1,


                        };
                        // Black strokes of width 1 on white; the stream is disposed once its bytes
                        // are read.
                        using (System.IO.Stream stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, settings))
                        {
                            return await ImageConverter.ReadFully(stream);
                        }

                    }
                    
                }
                catch (Exception ex)
                {
                    // Any failure is absorbed here, so the caller receives null rather than an
                    // exception.
                    string message = ex.Message;
                }
                return await Task.Run<byte[]>(() =>
                {
                    return (byte[])null;
                });
            };

            // Gives the view model direct access to the page's scroll view.
            viewModel.scrollView = this.ScrollView1;
            
        }

    }
}
