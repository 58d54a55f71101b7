// Stand-in for Plugin.Badge: keeps the app icon's badge count.
using Plugin.Badge.Abstractions;

namespace Plugin.Badge.Abstractions
{
    public interface IBadge
    {
        void SetBadge(int badgeNumber, string title = null);
    }
}

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        public static IBadge Current { get; } = new BadgeImpl();
        public static int Count { get; private set; }

        class BadgeImpl : IBadge
        {
            /// <summary>
            /// This only records the number, while the real plugin puts a badge on the app icon.
            /// </summary>
            public void SetBadge(int badgeNumber, string title = null) => Count = badgeNumber;
        }
    }
}
