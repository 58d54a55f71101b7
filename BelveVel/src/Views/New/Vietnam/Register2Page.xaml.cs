/*
 * Code-behind for a registration page that gives its view model a callback to capture the drawn
 * signature as PNG bytes, plus a reference to the page's scroll view. On each binding context
 * change it installs a delegate that renders the pad's strokes as black on white with width 1,
 * reads the PNG stream fully into a byte array and returns it. An empty pad or any exception
 * yields null instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelveVel.Service;
using Syncfusion.XForms.TabView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace BelveVel.Views.New.Vietnam
{
public partial class Register2Page : ContentPage
{
    public Register2Page()
    {
        // Tracked before the XAML loads, so the event is recorded on each construction.
        Microsoft.AppCenter.Analytics.Analytics.TrackEvent("VNDRegister2Page Start");
        InitializeComponent();
    }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The cast throws InvalidCastException if the page is bound to any other type, and the
            // hard cast also runs when BindingContext is set to null, so a null context is skipped
            // below.
            ViewModels.New.Vietnam.Register2PageViewModel viewModel = (ViewModels.New.Vietnam.Register2PageViewModel)BindingContext;
            if (viewModel == null)
                return;

            // Replaces any delegate set by an earlier context change; signatureView is read when
            // the view model invokes it, not now.
            viewModel.SignatureFromStream = async () =>
            {
                try
                {

                    // An empty pad returns null rather than a blank white image.
                    if (signatureView.Points.Count() > 0)
                    {
                        var settings = new SignaturePad.Forms.ImageConstructionSettings()
                        {
                            StrokeColor = Color.Black,
                            BackgroundColor = Color.White,
                            StrokeWidth = 1,
                        };

                        using (var stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, settings))
                        {
                            var data = await ImageConverter.ReadFully(stream);
                            return data;
                        }
                    }
                }
                catch (Exception ex)
                {
                    var err = ex.Message;
                }
                // Reached when the pad has no points or a step threw.
                return await Task.Run<byte[]>(() => { return (byte[])null; });
            };

            // Hands the view model this page's ScrollView1 directly.
            viewModel.scrollView = ScrollView1;
        }

        /// <summary>
        /// Produces the same PNG bytes as the delegate above, or null on an empty pad or error.
        /// </summary>
        private async Task<byte[]> GetSignatureImageAsync()
        {
            try
            {
                if (signatureView.Points.Count() > 0)
                {
                    var settings = new SignaturePad.Forms.ImageConstructionSettings()
                    {
                        StrokeColor = Color.Black,
                        BackgroundColor = Color.White,
                        StrokeWidth = 1,
                    };

                    using (var stream = await signatureView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, settings))
                    {
                        return await ImageConverter.ReadFully(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                var err = ex.Message;
            }
            return await Task.Run<byte[]>(() => { return (byte[])null; });
        }
    }
}
