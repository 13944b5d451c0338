// Stands in for Com.Google.Android.Exoplayer2.Util: Util.GetUserAgent.
using Android.Content;
using Android.OS;

namespace Com.Google.Android.Exoplayer2.Util
{
    /// <summary>ExoPlayer helpers.</summary>
    public static class Util
    {
        /// <summary>"name/versionName (Linux;Android release) ExoPlayerLib/version".</summary>
        public static string GetUserAgent(Context context, string applicationName) =>
            $"{applicationName}/{context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName} (Linux;Android {Build.VERSION.Release}) ExoPlayerLib/2.9.6";
    }
}
