/*
 * Code-behind for a registration page that logs a start event, builds the XAML, and, when a
 * binding context arrives, gives the view model a callback that turns the drawn signature into PNG
 * bytes, plus a reference to the page's scroll view. Any context that is not a
 * RegisterPageViewModel makes the cast throw.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using BelveVel.ViewModels.New.Indonesia;
using SignaturePad.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Indonesia
{
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            Analytics.TrackEvent("IDRRegisterPage Start");
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var vm = (RegisterPageViewModel)BindingContext;
            if (vm == null)
                return;

            vm.SignatureFromStream = async () =>
            {
                try
                {
                    // An empty pad skips rendering and falls through to the null result.
                    if (signatureView.Points.Count() > 0)
                    {
                        var settings = new ImageConstructionSettings
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1f
                        };
                        // The stream is disposed once ReadFully has returned.
                        using (var sigImageStream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, settings))
                        {
                            return await ImageConverter.ReadFully(sigImageStream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var message = ex.Message;
                }
                // Reached for an empty pad or any caught exception, so callers receive null.
                return await Task.Run<byte[]>(() => { return (byte[])null; });
            };

            vm.scrollView = ScrollView1;
        }
    }
}
