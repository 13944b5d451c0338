using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Android.App;

using lorveRix.Core.Services.Interface;

namespace lorveRix.Droid.Services
{
    /// <summary>
    /// Free space of the drive that holds the app's files folder.
    /// </summary>
    public class StorageService : IStorageService
    {
        public Task<ulong> GetFreeSpace()
        {
            var path = Application.Context.FilesDir.AbsolutePath;
            var drive = DriveInfo.GetDrives()
                .Where(d => path.StartsWith(d.RootDirectory.FullName))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .First();
            return Task.FromResult((ulong)drive.AvailableFreeSpace);
        }
    }
}
