namespace lorveRix.Droid
{
    /// <summary>
    /// The app's resource ids (Android's R), as Xamarin generates them: each name equals its resource's.
    /// </summary>
    public partial class Resource
    {
        /// <summary>View ids (android:id).</summary>
        public partial class Id
        {
            public const int appBarLayout = 0x7f080000;
            public const int tool_bar = 0x7f080001;
            public const int playerView = 0x7f080002;
            public const int pbPlayerLoading = 0x7f080003;
            public const int listLessons = 0x7f080004;
            public const int txtLessonTitle = 0x7f080005;
            public const int txtContent = 0x7f080006;
            public const int guides_content = 0x7f080007;
            public const int btnDownloadLessons = 0x7f080008;
            public const int btnDevicesManagement = 0x7f080009;
        }

        /// <summary>Layout files (Resources/layout).</summary>
        public partial class Layout
        {
            public const int video_view = 0x7f0b0000;
            public const int item_lesson = 0x7f0b0001;
            public const int devices_management = 0x7f0b0002;
            public const int download_lessons = 0x7f0b0003;
            public const int guides = 0x7f0b0004;
        }

        /// <summary>Strings (Resources/values/strings.xml).</summary>
        public partial class String
        {
            public const int app_name = 0x7f0f0000;
            public const int guide_download_lessons = 0x7f0f0001;
            public const int guide_devices_management = 0x7f0f0002;
        }

        /// <summary>Styles (Resources/values/styles.xml).</summary>
        public partial class Style
        {
            public const int AppTheme = 0x7f100000;
        }
    }
}
