namespace BelveVel.Droid
{
    public partial class Resource
    {
        public partial class Styleable
        {
            private Styleable()
            {
            }
        }

        public class Xml
        {
            public const int appcenter_backup_rule = 2132017152;
            public const int file_paths = 2132017153;
            public const int image_share_filepaths = 2132017154;
            public const int standalone_badge = 2132017155;
            public const int standalone_badge_gravity_bottom_end = 2132017156;
            public const int standalone_badge_gravity_bottom_start = 2132017157;
            public const int standalone_badge_gravity_top_start = 2132017158;
            public const int standalone_badge_offset = 2132017159;
            public const int xamarin_essentials_fileprovider_file_paths = 2132017160;

            static Xml()
            {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Xml()
            {
            }
        }
    }
}
