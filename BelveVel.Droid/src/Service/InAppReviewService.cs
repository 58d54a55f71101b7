/*
 * Starts the Google Play in-app review flow: a review manager is created for MainActivity, the
 * flow is requested asynchronously, and the request's completion goes to OnCompleteListener along
 * with the same manager.
 */
using Android;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using Com.Google.Android.Play.Core.Review;
using Com.Google.Android.Play.Core.Tasks;
using Newtonsoft.Json.Linq;
using BelveVel.Models;
using BelveVel.Service;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.InAppReviewService))]
namespace BelveVel.Droid.Service
{
    public class InAppReviewService : IInAppReview
    {
        public void LaunchReview()
        {
            var reviewManager = ReviewManagerFactory.Create(MainActivity.Instance);
            Com.Google.Android.Play.Core.Tasks.Task request = reviewManager.RequestReviewFlow();
            request.AddOnCompleteListener(new OnCompleteListener(reviewManager));
        }
    }
}
