/*
 * Reports user login and registration to the AppsFlyer SDK as in-app events logged against
 * MainActivity.Instance; each call swallows any exception, so a tracking failure never reaches the
 * caller.
 */
using System;

using Android.Content;
using Java.Util;
using BelveVel.Service;
using Xamarin.Forms;
using Com.Appsflyer;
using System.Collections.Generic;

[assembly: Xamarin.Forms.Dependency(typeof(BelveVel.Droid.Service.AppsFlyerService))]
namespace BelveVel.Droid.Service
{
    public class AppsFlyerService : IAppsfylerService
    {
        public AppsFlyerService() { }

        public void Login(string uid)
        {
            try
            {
                // The customer user ID is set before logging, so the login event, which is sent
                // with no values, is attributed to this user.
                AppsFlyerLib.Instance.SetCustomerUserId(uid);
                Dictionary<string, Java.Lang.Object> eventValue_1 = new Dictionary<string, Java.Lang.Object>();
                AppsFlyerLib.Instance.LogEvent(MainActivity.Instance, AFInAppEventType.Login, eventValue_1);
            }
            catch { }
        }

        public void Register(string lang)
        {
            try
            {
                var eventValue_1 = new Dictionary<string, Java.Lang.Object>();
                // The lang argument is sent as the registration method parameter of the
                // completed-registration event.
                eventValue_1.Add(AFInAppEventParameterName.RegistrationMethod, lang);
                AppsFlyerLib.Instance.LogEvent(MainActivity.Instance,  AFInAppEventType.CompleteRegistration, eventValue_1);
            }
            catch { }
        }
    }
}
