using System;

using Android.App;
using Android.OS;

using Xamarin.Essentials;

using lorveRix.Core.Services.Interface;

namespace lorveRix.Droid.Services
{
    /// <summary>
    /// What the app tells the portal about this Android device and itself.
    /// </summary>
    public class SystemInfoService : ISystemInfoService
    {
        private const string DeviceIdKey = "device_uuid";

        /// <summary>
        /// A random id made on first use and kept in the preferences, so it stays the same for this device.
        /// </summary>
        public string UUID
        {
            get
            {
                var id = Preferences.Get(DeviceIdKey, null);
                if (id == null)
                {
                    id = Guid.NewGuid().ToString("N");
                    Preferences.Set(DeviceIdKey, id);
                }
                return id;
            }
        }

        public string AppID => Application.Context.PackageName;

        public string Name => Build.Manufacturer + " " + Build.Model;

        public string Model => Build.Model;

        public string Platform => "Android";

        public string Version => Build.VERSION.Release;

        public string AppVersion => Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;

        public string VideoExtention => "mp4";

        public string EmptyCoursesListOnlineModeMessage => "لا توجد دورات مسجلة في حسابك حاليا، تواصل مع إدارة المنصة";
    }
}
