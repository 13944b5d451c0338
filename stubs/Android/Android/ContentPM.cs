// Stands in for Android.Content.PM: configuration changes, and the package manager reading the head's manifest.
using System;

namespace Android.Content.PM
{
    /// <summary>Changes an activity declares it handles in OnConfigurationChanged.</summary>
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    /// <summary>What GetPackageInfo should include.</summary>
    [Flags]
    public enum PackageInfoFlags
    {
    }

    /// <summary>Gives the installed package's details.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { VersionName = (string)Context.Manifest.Attribute(Context.AndroidNamespace + "versionName") };
    }

    /// <summary>A package's version.</summary>
    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }
}
