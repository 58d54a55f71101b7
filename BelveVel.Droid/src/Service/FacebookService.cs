/*
 * Shares links to Facebook and holds the SDK callbacks for login and sharing. The constructor
 * records the first instance as the static Instance and creates one callback manager. It attaches
 * a login callback whose handlers do nothing to LoginManager, and attaches the share callback to a
 * ShareDialog on MainActivity. Share shows the dialog when link content can be presented, and
 * otherwise posts through ShareApi when a profile and publish permission exist. A successful share
 * that returns a post ID, and any share error, are shown as alerts on the same activity.
 */
using System;
using Android.App;
using Android.Runtime;
using Xamarin.Facebook;
using Xamarin.Facebook.Share.Model;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Facebook.Share;
using Xamarin.Facebook.Login;
using BelveVel.Service;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.FacebookService))]
namespace BelveVel.Droid.Service
{
    /// <summary>
    /// Adapts the Java callback interface to optional delegates; an unset delegate is skipped, and
    /// success results are converted to TResult with JavaCast before they are passed on.
    /// </summary>
    public class FacebookCallback<TResult> : Java.Lang.Object, IFacebookCallback
        where TResult : Java.Lang.Object
    {
        public Action HandleCancel { get; set; }
        public Action<FacebookException> HandleError { get; set; }
        public Action<TResult> HandleSuccess { get; set; }

        public void OnCancel()
        {
            HandleCancel?.Invoke();
        }

        public void OnError(FacebookException error)
        {
            HandleError?.Invoke(error);
        }
        public void OnSuccess(Java.Lang.Object result)
        {
            HandleSuccess?.Invoke(result.JavaCast<TResult>());
        }
    }

    public class FacebookService: IFacebookService
    {
        static readonly string[] PERMISSIONS = new string[] { "publish_actions" };

        public static FacebookService Instance { get; set; }

        /// <summary>
        /// The SDK reports dialog and login results through this manager, so an activity result
        /// that is not passed to it never reaches the callbacks registered below.
        /// </summary>
        public ICallbackManager callbackManager;
        private Activity Parent { get; set; }

        FacebookCallback<SharerResult> shareCallback;

        ShareDialog shareDialog;
        bool canPresentShareDialog;

        /// <summary>
        /// Returns the existing Instance or constructs one; because the constructor also sets
        /// Instance when it is null, direct construction and this method share the first object
        /// made.
        /// </summary>
        public static FacebookService GetInstance()
        {
            if (Instance == null)
            {
                Instance = new FacebookService();
            }
            return Instance;
        }

        public FacebookService()
        {
            if (Instance == null)
                Instance = this;
            

            Parent = MainActivity.Instance;
            callbackManager = CallbackManagerFactory.Create();

            var loginCallback = new FacebookCallback<LoginResult>
            {
                HandleSuccess = loginResult =>
                {
                    return;
                },
                HandleCancel = () =>
                {
                    return;
                },
                HandleError = loginError =>
                {
                    return;
                }
            };

            shareCallback = new FacebookCallback<SharerResult>
            {
                HandleSuccess = shareResult =>
                {
                    System.Console.WriteLine("HelloFacebook: Success!");
                    // An alert appears only when the SDK returns a post ID, and its title and
                    // message are both empty strings.
                    if (shareResult.PostId != null)
                    {
                        var title = "";
                        var id = shareResult.PostId;
                        var message = "";
                        ShowAlert(title, message);
                    }
                    return;
                },
                HandleCancel = () =>
                {
                    System.Console.WriteLine("HelloFacebook: Canceled");
                    return;
                },
                HandleError = shareError =>
                {
                    System.Console.WriteLine("HelloFacebook: Error: {0}", shareError);

                    var title = "";
                    var message = shareError.Message;
                    ShowAlert(title, message);
                    return;
                }
            };

            LoginManager.Instance.RegisterCallback(callbackManager, loginCallback);

            shareDialog = new ShareDialog(Parent);
            shareDialog.RegisterCallback(callbackManager, shareCallback);

            // This is checked once at construction, so the choice between the dialog and ShareApi
            // does not change afterward.
            canPresentShareDialog = ShareDialog.CanShow(Java.Lang.Class.FromType(typeof(ShareLinkContent)));
        }

        public void Share(string url)
        {
            this.Post(url);
        }

        void Post(string url)
        {
            var profile = Profile.CurrentProfile;

            var builder = new ShareLinkContent.Builder();
            // The cast restores the link-content builder type so that Build returns
            // ShareLinkContent.
            ShareLinkContent shareContent = builder.SetContentUrl(Android.Net.Uri.Parse(url)).JavaCast<ShareLinkContent.Builder>().Build();

            // The dialog is preferred; when it cannot show and there is no profile or no publish
            // permission, nothing is posted and no callback fires.
            if (canPresentShareDialog)
            {
                shareDialog.Show(shareContent);
            }
            else if (profile != null && this.HasPublishPermission())
            {
                ShareApi.Share(shareContent, shareCallback);
            }
        }

        bool HasPublishPermission()
        {
            var accessToken = AccessToken.CurrentAccessToken;
            // True only when an access token exists and its granted permissions include
            // publish_actions.
            return (accessToken != null && accessToken.Permissions.Contains("publish_actions"));
        }

        void ShowAlert(string title, string msg, string buttonText = null)
        {
            // The button handler is empty; AlertDialog closes itself when a button is pressed.
            new AlertDialog.Builder(Parent)
                .SetTitle(title)
                .SetMessage(msg)
                .SetPositiveButton(buttonText, (s2, e2) => { })
                .Show();
        }
    }
}
