// Stands in for Java.IO: File, as Context.FilesDir hands it out.
using System.IO;
using System.Linq;

namespace Java.IO
{
    /// <summary>A path on the device.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        /// <summary>Bytes free for the app where the path lies: the phone's when it states them, else the machine drive's.</summary>
        public long UsableSpace => Stubs.Android.Phone.FreeSpace ?? DriveInfo.GetDrives()
            .Where(d => AbsolutePath.StartsWith(d.RootDirectory.FullName))
            .OrderByDescending(d => d.RootDirectory.FullName.Length)
            .First().AvailableFreeSpace;
    }
}
