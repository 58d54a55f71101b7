// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes): events are written to the log, nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string UserId { get; private set; }

        /// <summary>
        /// The app secret is ignored here, whereas App Center's Start uses it to identify the app.
        /// </summary>
        public static void Start(string appSecret, params Type[] services) => Log("start " + string.Join(", ", services.Select(s => s.Name)));

        public static void SetUserId(string userId)
        {
            UserId = userId;
            Log("user " + userId);
        }

        internal static void Log(string text) => Console.Error.WriteLine("[AppCenter] " + text);
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            AppCenter.Log("event " + name + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes { }
}
