// Stands in for Android.OS: Bundle and Build (what this device reports about itself).
using System;

namespace Android.OS
{
    /// <summary>Saved instance state; the stand-in never restores one.</summary>
    public class Bundle : Java.Lang.Object
    {
    }

    /// <summary>The device's make and system version.</summary>
    public static class Build
    {
        public static string Manufacturer => "Mono";

        public static string Model => Environment.MachineName;

        /// <summary>The system version.</summary>
        public static class VERSION
        {
            public static string Release => Environment.OSVersion.Version.ToString();
        }
    }
}
