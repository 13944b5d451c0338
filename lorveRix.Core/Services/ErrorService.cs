/*
 * Reports exceptions to App Center Crashes and to the API as APIRequestError records. With no
 * network or an unreachable host, the record is serialized into a uniquely named ".err" file in
 * the "errors" folder instead. TrackStoredErrors replays those files later, deleting each one only
 * after SendError returns, and ApplicationService.CheckConnectivity calls it once the host is
 * reachable.
 */
using lorveRix.Core.ClientApi;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using Microsoft.AppCenter.Crashes;
using MvvmCross.Plugin.File;
using Plugin.Connectivity;
using System;
using System.IO;
using System.Threading.Tasks;

namespace lorveRix.Core.Services
{
    public class ErrorService : IErrorService
    {
        const string path = "errors";

        IClientApiService _clientApiService;
        private IMvxFileStore _fileStore;
        private ISystemInfoService _systemInfoService;

        #region Helper Methods
        void StoreError(APIRequestError error)
        {
            // A fresh GUID per file keeps stored errors from overwriting one another.
            _fileStore.WriteFile($"{path}/{Guid.NewGuid()}.err", error.ObjectToByteArray());
        }
        APIRequestError LoadError(string file)
        {
            // Only the file name from the listing is used, joined to the errors folder, so reads
            // and deletes use the same relative form of path that StoreError wrote.
            if (_fileStore.TryReadBinaryFile(path + "/" + Path.GetFileName(file), out var data))
            {
                return data.ByteArrayToObject<APIRequestError>();
            }

            return null;
        }
        #endregion

        public ErrorService(IClientApiService clientApiService, IMvxFileStore fileStore, ISystemInfoService systemInfoService)
        {
            _clientApiService = clientApiService;
            _fileStore = fileStore;
            _systemInfoService = systemInfoService;
        }

        /// <summary>
        /// The folder is ensured first so listing works on a first run. Errors are sent one at a
        /// time; an exception from SendError ends the loop and leaves that file and the rest for
        /// the next call.
        /// </summary>
        public async Task TrackStoredErrors()
        {
            _fileStore.EnsureFolderExists(path);
            var files = _fileStore.GetFilesIn(path);
            foreach (var file in files)
            {
                if (Path.GetExtension(file) != ".err")
                {
                    continue;
                }

                var error = LoadError(file);
                // A file that cannot be read is left on disk and skipped again on each later run.
                if (error != null)
                {
                    await _clientApiService.SendError(error);
                    _fileStore.DeleteFile(path + "/" + Path.GetFileName(file));
                }
            }
        }
        /// <summary>
        /// Crashes always receives the exception first. The API record fixes ModelApp to "Android",
        /// puts the app version in ErrorSource, and carries the inner exception's message, or null,
        /// in ExtraInfo. The network check comes before the host probe, so no probe is attempted
        /// offline.
        /// </summary>
        public async Task TrackError(Exception exception, int userId)
        {
            Crashes.TrackError(exception);

            var error = new APIRequestError
            {
                UserId = userId,
                ModelApp = "Android",
                ErrorMessage = exception.Message,
                ErrorSource = _systemInfoService.AppVersion,
                ErrorStackTrace = exception.StackTrace,
                ExtraInfo = exception?.InnerException?.Message
            };

            if (CrossConnectivity.Current.IsConnected == false)
            {
                StoreError(error);
                return;
            }

            if(await _clientApiService.IsHostReachable())
            {
                await _clientApiService.SendError(error);
            }
            else
            {
                StoreError(error);
            }
        }
    }
}
