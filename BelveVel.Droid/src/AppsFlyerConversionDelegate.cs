/*
 * Listens for AppsFlyer attribution and conversion callbacks and writes one debug log line per
 * callback under AppConstants.DebugTag. The two failure callbacks append the error text, while the
 * success callbacks discard the data they receive.
 */
using System.Collections.Generic;
using Android.App;
using Com.Appsflyer;

namespace BelveVel.Droid
{
    public class AppsFlyerConversionDelegate : Java.Lang.Object, IAppsFlyerConversionListener
    {
        public AppsFlyerConversionDelegate(Activity activity) { }

        public void OnAppOpenAttribution(IDictionary<string, string> p0) => Android.Util.Log.Debug(AppConstants.DebugTag, "AppsFlyer app open attribution");
        public void OnAttributionFailure(string p0) => Android.Util.Log.Debug(AppConstants.DebugTag, "AppsFlyer attribution failure: " + p0);
        public void OnConversionDataFail(string p0) => Android.Util.Log.Debug(AppConstants.DebugTag, "AppsFlyer conversion data failure: " + p0);
        public void OnConversionDataSuccess(IDictionary<string, Java.Lang.Object> p0) => Android.Util.Log.Debug(AppConstants.DebugTag, "AppsFlyer conversion data received");
    }
}
