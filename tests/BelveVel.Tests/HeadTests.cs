/*
 * Checks the Android head of the app through the phone test host. It checks that the shared code
 * resolves the platform services from DependencyService, that both camera entry points return an
 * image once the camera screens are answered, and that Firebase pushes post notifications whose
 * tap opens the pushed url. Each test calls Start first. The photo test leaves the awaited task
 * pending while it drives the camera screens and reads the result only afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using BelveVel.Droid.Service;
using BelveVel.Service;
using Firebase.Messaging;
using SkiaSharp;
using Xamarin.Forms;

namespace BelveVel.Tests
{
    public class HeadTests : PhoneTest
    {
        [Fact]
        public void SharedCodeGetsTheHeadsServices()
        {
            Start();
            Assert.IsType<SystemService>(DependencyService.Get<ISystemService>());
            Assert.IsType<PicturePickerImplementation>(DependencyService.Get<IPicturePicker>());
            // One implementation type is registered for both ICameraService and IPicturePicker, so
            // both camera flows below reach the same class.
            Assert.IsType<PicturePickerImplementation>(DependencyService.Get<ICameraService>());
        }

        [Fact]
        public void ArcPhotoComesBackAsThePlaceholderImage()
        {
            var host = Start();
            Assert.True(host.WaitFor("(LangPage)"), host.Screen());
            // Each entry point is started on the host loop and left pending; the taps below answer
            // the camera screen it opened, and only then may its task be complete.
            foreach (var take in new Func<Task<byte[]>>[] { () => DependencyService.Get<ICameraService>().TakePhoto2Async(1), () => DependencyService.Get<IPicturePicker>().GetImageByCameraStreamAsync(2) })
            {
                var photo = host.Loop.Invoke(take);
                host.Settle();
                host.Tap("Take a photo");
                host.Back();
                host.Tap("Use");
                // Checking completion right after the last tap asserts that tapping Use finishes
                // the task with no further wait.
                Assert.True(photo.IsCompletedSuccessfully, host.Screen());
                using var bmp = SKBitmap.Decode(photo.Result);
                // The decoded photo must be 1080 by 1920, so (540, 960), read next, is its centre
                // pixel.
                Assert.Equal((1080, 1920), (bmp.Width, bmp.Height));
                Assert.True(bmp.GetPixel(540, 960).Red > 180);
                // After each photo the app must be back on the language page it started from, so
                // the second entry point begins from the same screen.
                Assert.Contains("(LangPage)", host.Screen());
            }
        }

        [Fact]
        public void TappedPushOpensThePageItNames()
        {
            var host = Start();
            var push = new Android.OS.Bundle();
            push.PutString("gcm.n.title", "Rate");
            push.PutString("gcm.n.body", "A better rate today");
            push.PutString("url", "https://app.example/rate");
            FirebaseMessaging.Deliver(new RemoteMessage(push));
            // Last() takes the notification that this delivery just posted; its text joins the
            // title and the body with a colon and a space.
            var n = NotificationManager.Posted.Last();
            Assert.Equal("Rate: A better rate today", n.ToString());
            // Sending the content intent on the host loop plays the user's tap on the
            // notification, which must open the url carried in the push.
            host.Loop.Invoke(() => n.ContentIntent.Send());
            host.Settle();
            Assert.Contains(new Uri("https://app.example/rate"), Xamarin.Essentials.Launcher.Opened);
        }

        [Fact]
        public void DataPushWithoutAMessageIsStillPosted()
        {
            Start();
            // The count is taken before delivery, so the assertion asks for exactly one new
            // notification from a push that holds only a url and no title or body.
            int n = NotificationManager.Posted.Count;
            var push = new Android.OS.Bundle();
            push.PutString("url", "https://app.example/rate");
            FirebaseMessaging.Deliver(new RemoteMessage(push));
            Assert.Equal(n + 1, NotificationManager.Posted.Count);
        }
    }
}
