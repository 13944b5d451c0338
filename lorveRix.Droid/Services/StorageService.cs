using System.Threading.Tasks;

using Android.App;

using lorveRix.Core.Services.Interface;

namespace lorveRix.Droid.Services
{
    /// <summary>
    /// Free space where the app's files folder lies.
    /// </summary>
    public class StorageService : IStorageService
    {
        public Task<ulong> GetFreeSpace()
        {
            return Task.FromResult((ulong)Application.Context.FilesDir.UsableSpace);
        }
    }
}
