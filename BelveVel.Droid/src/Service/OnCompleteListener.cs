/*
 * Completion callback for a Play Core review-info request: on success it casts the result to
 * ReviewInfo and launches the review flow on MainActivity.Instance; on failure it does nothing.
 */
using Com.Google.Android.Play.Core.Review;
using Com.Google.Android.Play.Core.Tasks;

namespace BelveVel.Droid.Service
{
    public class OnCompleteListener : Java.Lang.Object, IOnCompleteListener
    {
        readonly IReviewManager reviewManager;

        public OnCompleteListener(IReviewManager reviewManager) => this.reviewManager = reviewManager;

        public void OnComplete(Task task)
        {
            if (task.IsSuccessful)
                reviewManager.LaunchReviewFlow(MainActivity.Instance, (ReviewInfo)task.Result);
        }
    }
}
