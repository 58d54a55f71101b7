/*
 * Registration page that gives its view model a way to export the drawn signature, plus a
 * reference to its scroll view. The constructor logs an analytics event before building the XAML.
 * Each binding-context change attaches a delegate that renders the signature pad's strokes as PNG
 * bytes, or yields null when nothing was drawn or rendering throws.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms.Xaml;
using BelveVel.ViewModels;
using BelveVel.ViewModels.New.Indonesia;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using FFImageLoading.Forms;
using BelveVel.Service;
using SignaturePad.Forms;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using UXDivers.Grial;

namespace BelveVel.Views.New.Indonesia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Register2Page : ContentPage
    {
        public Register2Page()
        {
            Analytics.TrackEvent("IDRRegister2Page Start");

            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Assumes the binding context is a Register2PageViewModel; any other type makes the
            // next lines throw, and a null context is skipped.
            if (BindingContext == null)
                return;
            var bindingContext = BindingContext as Register2PageViewModel;

            // The delegate reads the pad when it is invoked, not when it is assigned, so it
            // captures whatever the user has drawn by then.
            bindingContext.SignatureFromStream = async () =>
            {
                try
                {
                    // An empty pad skips rendering and falls through to the null result below.
                    if (signatureView.Points.Count() > 0)
                    {
                        ImageConstructionSettings settings = new ImageConstructionSettings
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1
                        };
                        // The using block disposes the image stream once its bytes are read.
                        using (var stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, settings))
                        {


                            return await ImageConverter.ReadFully(stream);
                        }


                    }
                }
                catch(Exception ex)
                {
                    var errorMessage = ex.Message;
                }

                return await Task.Run<byte[]>(() =>
                {
                    return (byte[])null;
                });
            };

            // This reference is replaced on every binding-context change.
            bindingContext.scrollView = ScrollView1;
        }
    }
}
