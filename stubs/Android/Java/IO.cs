// Stands in for Java.IO: File, as Context.FilesDir hands it out.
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
    }
}
