// Stand-in for Plugin.CurrentActivity: remembers the activity the head hands it.
namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        global::Android.App.Activity Activity { get; set; }
        void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImpl();

        class CurrentActivityImpl : ICurrentActivity
        {
            public global::Android.App.Activity Activity { get; set; }

            /// <summary>
            /// Only the activity is stored; the plugin also follows later activity changes.
            /// </summary>
            public void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle) => Activity = activity;
        }
    }
}
