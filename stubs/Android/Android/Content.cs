// Stands in for Android.Content: Context, what activities and the application share.
using Android.Content.PM;
using Android.Content.Res;
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content
{
    /// <summary>Access to the app's resources, its files folder (the device data folder) and its package (the head's manifest).</summary>
    public class Context : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";

        public Resources Resources => Resources.System;

        public Java.IO.File FilesDir => new Java.IO.File(Xamarin.Essentials.FileSystem.AppDataDirectory);

        public string PackageName => (string)Manifest.Attribute("package");

        public PackageManager PackageManager => new PackageManager();

        internal static XElement Manifest => XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Properties", "AndroidManifest.xml")).Root;
    }
}
