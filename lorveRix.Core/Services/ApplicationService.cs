/*
 * Keeps the signed-in session's state in memory and on disk: an RSA-protected passphrase,
 * encrypted credentials and semester, the user profile, the per-user course list, downloaded
 * lesson files and the last date of connection. Initialize must run first: it hooks connectivity
 * changes and builds the RSA key container settings, then LoadKey seeds the shared IDataEncryptor
 * before LoadUserCredentials and LoadSemester decrypt with it. Lesson downloads are tracked in a
 * dictionary keyed by lesson id, where an entry lives from GetLessonDownloader until that
 * downloader raises Completed, and GetLessonState reports that presence as Downloading.
 * Connectivity checks update IsConnected and IsOfflineMode and publish a ConnectivityStateMessage
 * through the messenger.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace lorveRix.Core.Services
{
    public class ApplicationService : IApplicationService
    {
        /// <summary>
        /// Set in Initialize with a fixed key container name, so the RSACryptoServiceProvider
        /// instances built in StoreKey and LoadKey use the same named container; both methods need
        /// Initialize to have run first.
        /// </summary>
        CspParameters _cspParameters;
        IDataEncryptor _dataEncryptor;
        IMvxFileStore _fileStore;
        IMvxMessenger _messenger;
        IErrorService _errorService;
        ISystemInfoService _systemInfoService;
        IStorageService _storageService;
        IClientApiService _clientApiService;
        SubscriptionService _subscriptionService;

        public ApplicationService(IMvxFileStore fileStore,
            IDataEncryptor dataEncryptor,
            IMvxMessenger messenger,
            IErrorService errorService,
            ISystemInfoService systemInfoService,
            IStorageService storageService,
            IClientApiService clientApiService,
            SubscriptionService subscriptionService)
        {
            _fileStore = fileStore;
            _dataEncryptor = dataEncryptor;
            _messenger = messenger;
            _errorService = errorService;
            _systemInfoService = systemInfoService;
            _storageService = storageService;
            _clientApiService = clientApiService;
            _subscriptionService = subscriptionService;
            _lessonDownloaders = new Dictionary<int, ILessonDownloader>();
        }

        /// <summary>
        /// Active downloaders keyed by Lesson.Id, at most one per lesson. Entries are added in
        /// GetLessonDownloader and removed in Downloader_Completed, and IsAnyLessonDownloaderExist
        /// reports whether any remain.
        /// </summary>
        Dictionary<int, ILessonDownloader> _lessonDownloaders;
        /// <summary>
        /// Runs for success and failure alike. The entry is dropped and the handler detached first,
        /// so a later GetLessonDownloader for the same lesson builds a fresh downloader. Success
        /// shows a ten-second toast. Among failures, only an ExeedLessonDownloadingException gets
        /// an alert here; other failures reach callers as the exception thrown from Start.
        /// </summary>
        private void Downloader_Completed(object sender, LessonDownloaderEventArgs e)
        {
            var downloader = _lessonDownloaders[e.Lesson.Id];
            _lessonDownloaders.Remove(e.Lesson.Id);
            downloader.Completed -= Downloader_Completed;

            if (e.Failed == false)
            {
                Toast.ShowToast(string.Format(Messages.DownloadingLessonCompletedMessage, e.Lesson.Title), TimeSpan.FromSeconds(10));

                return;
            }

            if (e.Error != null && e.Error is ExeedLessonDownloadingException)
            {
                UserDialogs.Instance.Alert(Messages.ExeedLessonDownloadingMessage, e.Lesson.Title, Messages.OkMessage);
            }
        }
        /// <summary>
        /// Losing the network forces offline mode. Regaining it only updates IsConnected after
        /// probing the host and leaves IsOfflineMode as it was. The probe is waited on
        /// synchronously so the published message carries the probed value.
        /// </summary>
        private void ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected == false)
            {
                IsConnected = false;
                IsOfflineMode = true;
            }
            else
            {
                Task.Run(async () => { IsConnected = await _clientApiService.IsHostReachable(); }).Wait();
            }

            _messenger.Publish(new ConnectivityStateMessage(this, IsConnected));
        }

        public bool DiskFullWarning { get; private set; }
        public bool IsAuthenticated { get; private set; }
        public bool IsConnected { get; private set; }
        /// <summary>
        /// Inside this class it is only ever set to true, by checks that find no network or an
        /// unreachable host; clearing it is up to callers of the public setter. DeleteLesson reads
        /// it to decide whether to prune the in-memory lists.
        /// </summary>
        public bool IsOfflineMode { get; set; }
        public string Token { get; set; }
        public UserCredentials UserCredentials { get; private set; }
        public UserInfo User { get; private set; }
        public List<Course> Courses { get; private set; }
        public List<Lesson> Lessons { get; private set; }
        /// <summary>
        /// Order matters: LoadKey must seed the encryptor before LoadUserCredentials and
        /// LoadSemester decrypt their files. The result is true only when a credentials file was
        /// found and read. Courses, lessons and the last-connected date are not loaded here.
        /// </summary>
        public async Task<bool> Initialize()
        {
            CrossConnectivity.Current.ConnectivityChanged += ConnectivityChanged;

            _cspParameters = new CspParameters();
            _cspParameters.KeyContainerName = "lorveRixKeyContainer";

            await LoadKey();
            await LoadUserCredentials();
            await LoadUser();
            await LoadSemester();

            await _subscriptionService.Setup();

            return IsAuthenticated;
        }
        /// <summary>
        /// Writes only when "userInfo." does not exist yet, so the first key stored wins and later
        /// calls change nothing, not even the encryptor. The passphrase bytes are RSA-encrypted
        /// with OAEP padding (the true argument) before writing, and the encryptor is then seeded
        /// with the plain passphrase.
        /// </summary>
        public Task StoreKey(string key)
        {
            if (!_fileStore.Exists("userInfo."))
            {
                var rsaProvider = new RSACryptoServiceProvider(_cspParameters);
                var bytes = Helpers.StringToBytes(key);
                var encrypteds = rsaProvider.Encrypt(bytes, true);
                _fileStore.WriteFile("userInfo.", encrypteds);
                _dataEncryptor.Initialize(key);
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Serializes and encrypts the credentials into "userInfo1.", then creates the per-user
        /// folder and its lessons subfolder that every "{UserId}/lessons/..." path relies on.
        /// IsAuthenticated is not set here; only LoadUserCredentials sets it. Any failure runs
        /// Unload, deleting both user files, before rethrowing.
        /// </summary>
        public async Task StoreUserCredentials(UserCredentials userCred)
        {
            try
            {
                byte[] dataEncrypted = _dataEncryptor.Encrypt(userCred.ObjectToByteArray());

                _fileStore.WriteFile("userInfo1.", dataEncrypted);
                UserCredentials = userCred;
                _fileStore.EnsureFolderExists(UserCredentials.UserId.ToString());
                _fileStore.EnsureFolderExists(string.Format("{0}/lessons", UserCredentials.UserId));
            }
            catch(Exception ex)
            {
                await Unload();
                throw ex;
            }
        }
        /// <summary>
        /// The profile is written without encryption, matching LoadUser. A failure also runs
        /// Unload, so the stored credentials are discarded along with it.
        /// </summary>
        public async Task StoreUser(UserInfo user)
        {
            try
            {
                _fileStore.WriteFile("userInfo2.", user.ObjectToByteArray());
                User = user;
            }
            catch (Exception ex)
            {
                await Unload();
                throw ex;
            }
        }
        /// <summary>
        /// Writes the serialized list to "{UserId}/courses." without encryption. UserCredentials
        /// must be set, since building the path dereferences it.
        /// </summary>
        public async Task StoreCourses(List<Course> courses)
        {
            using (var stream = _fileStore.OpenWrite(string.Format("{0}/courses.", UserCredentials.UserId)))
            {
                byte[] coursesBytes = courses.ObjectToByteArray();
                await stream.WriteAsync(coursesBytes, 0, coursesBytes.Length);
                stream.Close();
            }
        }
        /// <summary>
        /// Clears only credentials and profile, on disk and in memory. The key file, semester,
        /// courses, last-connected date and downloaded lessons stay on disk.
        /// </summary>
        public Task Unload()
        {
            _fileStore.DeleteFile("userInfo1.");
            UserCredentials = null;

            _fileStore.DeleteFile("userInfo2.");
            User = null;

            IsAuthenticated = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Repeated calls for the same lesson id share one instance and its single Completed
        /// subscription. A new downloader is registered but not started; the caller runs Start.
        /// </summary>
        public ILessonDownloader GetLessonDownloader(Lesson lesson)
        {
            if(_lessonDownloaders.ContainsKey(lesson.Id))
            {
                return _lessonDownloaders[lesson.Id];
            }

            var downloader = new LessonDownloader(lesson, this, _fileStore, _systemInfoService, _storageService, _clientApiService);
            downloader.Completed += Downloader_Completed;
            _lessonDownloaders.Add(lesson.Id, downloader);

            return downloader;
        }
        public bool IsAnyLessonDownloaderExist()
        {
            return _lessonDownloaders.Count > 0;
        }

        /// <summary>
        /// Returns null when Lessons was never loaded, is empty, or holds no lesson with that id.
        /// </summary>
        public Lesson GetLesson(int id)
        {
            if (Lessons == null || Lessons.Count == 0)
            {
                return null;
            }

            return Lessons.Find(l => l.Id == id);
        }
        /// <summary>
        /// Reads the whole video file for the current user into memory on a thread-pool thread.
        /// </summary>
        public Task<byte[]> GetLessonVideo(int id)
        {
            return Task.Run(() =>
            {
                _fileStore.TryReadBinaryFile(string.Format("{0}/lessons/{1}.{2}", UserCredentials.UserId, id, _systemInfoService.VideoExtention), out byte[] data);

                return data;
            });
        }

        /// <summary>
        /// A lesson counts as Downloaded once its ".info" file exists, which LessonDownloader
        /// writes after the video. A lesson still tracked in _lessonDownloaders counts as
        /// Downloading, and the file check wins if both hold.
        /// </summary>
        public LessonStates GetLessonState(int id)
        {
            if(_fileStore.Exists(string.Format("{0}/lessons/{1}.info", UserCredentials.UserId, id)))
            {
                return LessonStates.Downloaded;
            }
            else if(_lessonDownloaders.ContainsKey(id))
            {
                return LessonStates.Downloading;
            }
            else
            {
                return LessonStates.NotDownloaded;
            }
        }
        /// <summary>
        /// Deletes the lesson's info and video files. Only in offline mode does it also drop the
        /// lesson from Lessons and decrement its course's LessonsCount. A course at LessonsCount 1
        /// drops to 0, is removed and announced with DeleteCourseMessage. Online, the in-memory
        /// lists are left as they are.
        /// </summary>
        public Task DeleteLesson(int id)
        {
            _fileStore.DeleteFile(string.Format("{0}/lessons/{1}.info", UserCredentials.UserId, id));
            _fileStore.DeleteFile(string.Format("{0}/lessons/{1}.{2}", UserCredentials.UserId, id, _systemInfoService.VideoExtention));
            if (IsOfflineMode == true)
            {
                _messenger.Publish(new DeleteLessonMessage(this, id));

                var lesson = Lessons.Find(l => l.Id == id);
                Lessons.Remove(lesson);

                var course = Courses.Find(c => c.Id == lesson.CourseId);
                if (course != null)
                {
                    course.LessonsCount--;
                    if (course.LessonsCount == 0)
                    {
                        Courses.Remove(course);

                        _messenger.Publish(new DeleteCourseMessage(this, course.Id));
                    }
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Without the key file the encryptor stays unseeded, so later Encrypt or Decrypt calls use
        /// whatever state it has.
        /// </summary>
        public Task LoadKey()
        {
            if (_fileStore.TryReadBinaryFile("userInfo.", out byte[] key))
            {
                var rsaProvider = new RSACryptoServiceProvider(_cspParameters);
                var decrypteds = rsaProvider.Decrypt(key, true);
                var decryptedKey = Helpers.BytesToString(decrypteds);

                _dataEncryptor.Initialize(decryptedKey);
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Finding the credentials file is what marks the session authenticated. It also recreates
        /// the per-user folders so later lesson paths resolve. A missing file leaves
        /// IsAuthenticated unchanged.
        /// </summary>
        public Task LoadUserCredentials()
        {
            if (_fileStore.TryReadBinaryFile("userInfo1.", out byte[] fileData))
            {
                UserCredentials = _dataEncryptor.Decrypt(fileData).ByteArrayToObject<UserCredentials>();
                IsAuthenticated = true;
                _fileStore.EnsureFolderExists(UserCredentials.UserId.ToString());
                _fileStore.EnsureFolderExists(string.Format("{0}/lessons", UserCredentials.UserId));
            }
            else
            {
                UserCredentials = null;
            }

            return Task.CompletedTask;
        }
        public Task LoadUser()
        {
            if (_fileStore.TryReadBinaryFile("userInfo2.", out byte[] fileData))
            {
                User = fileData.ByteArrayToObject<UserInfo>();
            }
            else
            {
                User = null;
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// Rebuilds Courses from "{UserId}/courses." and Lessons from each ".info" file in the
        /// lessons folder, adding one to the matching course's stored LessonsCount per lesson. For
        /// example, three .info files for course 7 raise its count by 3. If the courses file is
        /// missing, Courses becomes null and Lessons keeps its previous value.
        /// </summary>
        public async Task LoadCourses()
        {
            string fileName = string.Format("{0}/courses.", UserCredentials.UserId);
            if (!_fileStore.Exists(fileName))
            {
                Courses = null;
                return;
            }

            using (var stream = _fileStore.OpenRead(fileName))
            {
                var data = new byte[stream.Length];
                await stream.ReadAsync(data, 0, data.Length);

                Courses = data.ByteArrayToObject<List<Course>>();
                
                Lessons = new List<Lesson>();

                stream.Close();
                data = null;
            }

            // With no lessons folder, Lessons stays an empty list rather than null.
            if (!_fileStore.FolderExists(string.Format("{0}/lessons", UserCredentials.UserId)))
            {
                return;
            }

            var files = _fileStore.GetFilesIn(string.Format("{0}/lessons", UserCredentials.UserId));
            foreach (var item in files)
            {
                // Video files and anything else without the ".info" extension are skipped; only
                // info files describe lessons.
                if (Path.GetExtension(item) != ".info")
                {
                    continue;
                }
                    
                using (var stream = _fileStore.OpenRead(item))
                {
                    var data = new byte[stream.Length];
                    await stream.ReadAsync(data, 0, data.Length);

                    var lesson = data.ByteArrayToObject<Lesson>();

                    Lessons.Add(lesson);
                    
                    var course = Courses.Find(c => c.Id == lesson.CourseId);
                    if (course != null)
                        course.LessonsCount++;

                    stream.Close();
                    data = null;
                }
            }
        }

        /// <summary>
        /// Works like ConnectivityChanged but awaits the host probe. When the host answers, it
        /// first sends errors stored by ErrorService, then publishes the state. No network or an
        /// unreachable host sets IsOfflineMode to true. A reachable host leaves IsOfflineMode
        /// unchanged.
        /// </summary>
        public async Task<bool> CheckConnectivity()
        {
            if (CrossConnectivity.Current.IsConnected == false)
            {
                IsConnected = false;
                // IsConnected was just set to false, so this always sets IsOfflineMode to true.
                IsOfflineMode = !IsConnected;
            }
            else
            {
                IsConnected = await _clientApiService.IsHostReachable();
                if (IsConnected == false)
                {
                    IsOfflineMode = true;
                }
                else
                {
                    await _errorService.TrackStoredErrors();
                }
            }

            _messenger.Publish(new ConnectivityStateMessage(this, IsConnected));

            return IsConnected;
        }
        /// <summary>
        /// Flags the warning when free space, converted by ToMB, is under 50. A value of 49 sets it
        /// and 50 clears it.
        /// </summary>
        public async Task<bool> CheckDiskFullWarning()
        {
            var value = (await _storageService.GetFreeSpace()).ToMB();
            if (value < 50)
            {
                DiskFullWarning = true;
            }
            else
            {
                DiskFullWarning = false;
            }

            return DiskFullWarning;
        }

        public Semester CurrentSemester { get; private set; }
        /// <summary>
        /// Encrypts with the shared encryptor, so LoadKey or StoreKey must have seeded it. Unlike
        /// the user stores, a failure here does not run Unload.
        /// </summary>
        public Task StoreSemester(Semester semester)
        {
            try
            {
                byte[] dataEncrypted = _dataEncryptor.Encrypt(semester.ObjectToByteArray());

                _fileStore.WriteFile("semeste.", dataEncrypted);
                CurrentSemester = semester;
            }
            catch (Exception e)
            {
                throw e;
            }

            return Task.CompletedTask;
        }
        /// <summary>
        /// A missing file yields a placeholder with both dates at DateTime.MinValue and a false
        /// result, so CurrentSemester is not null after this runs. Initialize ignores the result.
        /// </summary>
        public Task<bool> LoadSemester()
        {
            bool result;
            if (_fileStore.TryReadBinaryFile("semeste.", out byte[] fileData))
            {
                CurrentSemester = _dataEncryptor.Decrypt(fileData).ByteArrayToObject<Semester>();
                result = true;
            }
            else
            {
                CurrentSemester = new Semester()
                {
                    DateBegin = DateTime.MinValue,
                    DateEnd = DateTime.MinValue
                };
                result = false;
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Deletes every file in the user's lessons folder, both videos and .info files. Each
        /// lesson then reads as NotDownloaded unless a downloader is still tracked. The in-memory
        /// Lessons and Courses are not touched.
        /// </summary>
        public Task ClearAllStoredLessons()
        {
            if (!_fileStore.FolderExists(string.Format("{0}/lessons", UserCredentials.UserId)))
            {
                return Task.CompletedTask;
            }

            var files = _fileStore.GetFilesIn(string.Format("{0}/lessons", UserCredentials.UserId));
            if (files != null)
            {
                foreach (var item in files)
                {
                    _fileStore.DeleteFile(item);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// This method only stores the date with no time.
        /// </summary>
        public async Task StoreLastTimeConnected()
        {
            try
            {
                // The invariant culture is used so that LoadLastTimeConnected, which parses with
                // the same culture, reads the value back whatever the device locale.
                DateTime time = DateTime.Today;
                var timeEncrypted = _dataEncryptor.Encrypt(Helpers.StringToBytes(time.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                using (var stream = _fileStore.OpenWrite("lastTimeConnected."))
                {
                    await stream.WriteAsync(timeEncrypted, 0, timeEncrypted.Length);
                    stream.Close();
                }

                LastTimeConnected = time;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public DateTime LastTimeConnected { get; private set; }
        /// <summary>
        /// Returns false and sets DateTime.MinValue when nothing was stored. Otherwise it decrypts
        /// the whole file, which needs the encryptor seeded with the same passphrase used when it
        /// was written.
        /// </summary>
        public async Task<bool> LoadLastTimeConnected()
        {
            if (!_fileStore.Exists("lastTimeConnected."))
            {
                LastTimeConnected = DateTime.MinValue;
                return false;
            }

            byte[] lastTimeConnectedEncrypted;
            using (var stream = _fileStore.OpenRead("lastTimeConnected."))
            {
                lastTimeConnectedEncrypted = new byte[stream.Length];
                await stream.ReadAsync(lastTimeConnectedEncrypted, 0, (int)stream.Length);

                LastTimeConnected = DateTime.Parse(_dataEncryptor.Decrypt(lastTimeConnectedEncrypted).BytesToString(), System.Globalization.CultureInfo.InvariantCulture);
                stream.Close();
            }
            return true;
        }
    }
}
