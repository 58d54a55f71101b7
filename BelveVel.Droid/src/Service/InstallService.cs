/*
 * Adapts the Play Install Referrer state listener to two delegates. ReffInstallReferrer builds an
 * install-referrer client only when AppData.CanInstallReferrer is set, and reads the referrer if
 * the client is ready; it returns an empty string on every path.
 */
using System;
using Android.Content;
using AndroidX.Core.Content;
using Android;
using Xamarin.Essentials;
using BelveVel.Models;
using Android.Util;
using BelveVel.Service;
using Com.Android.Installreferrer.Api;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.InstallService))]
namespace BelveVel.Droid.Service
{
    /// <summary>
    /// Listener for Play Install Referrer state changes.
    /// </summary>
    sealed class InstallReferrerState : Java.Lang.Object, IInstallReferrerStateListener
    {
        public Action<int> InstallReferrerSetupFinished;

        public Action InstallReferrerServiceDisconnected;

        /// <summary>
        /// Both delegates are invoked without a null check, so each must be assigned before the
        /// client can call back.
        /// </summary>
        public void OnInstallReferrerServiceDisconnected()
        {
            InstallReferrerServiceDisconnected();
        }

        public void OnInstallReferrerSetupFinished(int p0)
        {
            InstallReferrerSetupFinished(p0);
        }
    }

    public class InstallService :IInstallService
    {
        public InstallService()
        {
        }
        public string ReffInstallReferrer()
        {
			if (AppData.CanInstallReferrer)
			{
				// The client is built for MainActivity.Instance; InstallReferrer is read only when
				// IsReady is true, and the referrer only when the response is non-null.
				var installReferrerClient = InstallReferrerClient.NewBuilder(MainActivity.Instance).Build();
				if (installReferrerClient.IsReady)
				{
					var response = installReferrerClient.InstallReferrer;

					if (response != null)
					{
						string referrer = response.InstallReferrer;
					}
				}
			}
			return "";
        }
    }
}
