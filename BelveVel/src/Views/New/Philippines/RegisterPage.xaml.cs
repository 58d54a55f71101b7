/*
 * Code-behind for a registration page that, once a RegisterPageViewModel is bound, gives it a
 * delegate that exports the signature pad drawing as PNG bytes, plus a reference to the page's
 * scroll view. It also records an analytics event each time the page is constructed.
 */
using Microsoft.AppCenter.Analytics;
using BelveVel.Service;
using BelveVel.ViewModels.New.Philippines;
using SignaturePad.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveVel.Views.New.Philippines
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            Analytics.TrackEvent("PHPRegisterPage Start");
            InitializeComponent();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A direct cast throws if the binding context is another type; a null context passes
            // the cast and is handled by the early return.
            RegisterPageViewModel vm = (RegisterPageViewModel)BindingContext;
            if (vm == null)
                return;
            // The delegate reads signatureView only when invoked, so it captures the strokes
            // present at that time.
            vm.SignatureFromStream = async () =>
            {
                try
                {
                    
                    // An empty pad skips image creation and falls through to the null result.
                    if (signatureView.Points.Count() > 0)
                    {
                        var strokeColor = Color.Black;
                        var backgroundColor = Color.White;
                        try
                        {
                            // The stream is disposed once ReadFully has copied it into a byte
                            // array.
                            using (var stream = await signatureView.GetImageStreamAsync(SignatureImageFormat.Png, new ImageConstructionSettings() { StrokeColor = strokeColor, BackgroundColor = backgroundColor, StrokeWidth = 1f }))
                            {
                                return await ImageConverter.ReadFully(stream);
                            }
                        }
                        catch (Exception exe)
                        {
                            var message= exe.Message+" SignatureFromStream";
                        }
                       
                    }
                }
                catch (Exception exe)
                {
                    var message = exe.Message + " SignatureFromStream";
                }

                // Any failure or empty pad ends here, so callers must handle a null array.
                return await Task.Run<byte[]>(() =>
                {
                    return (byte[])null;
                });
            };
            vm.scrollView = ScrollView1;
        }
    }
}
