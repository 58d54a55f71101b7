/*
 * Shows the registration page: on creation it logs an analytics event and sets a localized title.
 * Once a view model is bound, the page gives it a delegate that renders the signature pad drawing
 * as PNG bytes. The view model decides when to call it, and the delegate yields null if nothing
 * was drawn or rendering failed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using BelveVel.Models;
using BelveVel.Service;
using BelveVel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("RegisterPage Start");

            this.InitializeComponent();

            #region Localization
            this.Title = Language.GetString("106");
            #endregion
        }


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Binding context can be cleared to null, so nothing is wired then.
            if (BindingContext == null)
                return;
            (BindingContext as RegisterPageViewModel).SignatureFromStream = async () => 
            {
                try
                {
                    // An empty pad skips rendering and falls through to the null result.
                    if (signatureView.Points.Count() > 0)
                    {
                        var settings = new SignaturePad.Forms.ImageConstructionSettings
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1
                        };
                        // The stream is disposed after ReadFully copies it into a byte array.
                        using (Stream stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, settings))
                        {
                            return await ImageConverter.ReadFully(stream);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
                return await Task.Run<byte[]>(() => { return (byte[])null; });
            };
        }
    }
}
