using lorveRix.Core.ClientApi;
using lorveRix.Core.Models;
using lorveRix.Core.Services;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using Stubs.Portal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// The app's calls to the course portal, through ClientApiService and the core's services, against a fresh portal stand-in per test.
    /// </summary>
    public class PortalTests : IDisposable
    {
        private readonly ClientApiService _api = new ClientApiService();
        private PortalServer _portal = PortalServer.Start();

        public void Dispose()
        {
            _portal.Stop();
            _api.Dispose();
        }

        private async Task<ApiResponseToken> Login(string uuid, string username = "student10", string password = "Student10")
        {
            return await _api.Login(new ApiRequestToken { username = username, password = password, uuid = uuid, appid = "com.lorverix.app", name = "Phone " + uuid, model = "A50", platform = "Android", version = "14" });
        }

        private PortalUser Student => _portal.State.Users.Single(u => u.Id == 2);

        [Fact]
        public async Task SignInBindsDevicesUpToTheLimitAndRefusesBadPasswords()
        {
            Assert.Equal(LoginState.InvalidLoginPassword, Helpers.TreatLoginResult(await Login("A", password: "Wrong1234")).LoginState);
            var first = await Login("A");
            Assert.Equal(LoginState.OK, Helpers.TreatLoginResult(first).LoginState);
            Assert.Equal(LoginState.OK, Helpers.TreatLoginResult(await Login("B")).LoginState);
            Assert.Equal(LoginState.InvalidDevice, Helpers.TreatLoginResult(await Login("C")).LoginState);
            Assert.Equal(first.token, (await Login("A")).token);
            Assert.Equal(new[] { "Phone A", "Phone B" }, Student.Devices.Select(d => d.Name));
        }

        [Fact]
        public async Task RegisterCreatesTheUserInItsClassOrNamesWhatIsWrong()
        {
            var done = await _api.Register(new ApiRequestRegister { Username = "newpupil1", Password = "Newpupil1", Email = "new@school.example", Class = "11" });
            Assert.True(done.Succeed);
            var token = (await Login("N", "newpupil1", "Newpupil1")).token;
            var user = await _api.GetUserInfo(token);
            Assert.Equal(new[] { 6 }, (await _api.GetUserCourses(token, user.userid)).Select(c => c.id));

            var taken = await _api.Register(new ApiRequestRegister { Username = "STUDENT10", Password = "Newpupil1", Email = "x@school.example", Class = "10" });
            Assert.Equal("user_found", taken.Error);
            var email = await _api.Register(new ApiRequestRegister { Username = "newpupil2", Password = "Newpupil1", Email = "student10@school.example", Class = "10" });
            Assert.Equal("email_exist", email.Error);
            var missing = await _api.Register(new ApiRequestRegister { Username = "newpupil2", Password = "Newpupil1", Email = "y@school.example", Class = "" });
            Assert.False(missing.Succeed);
            Assert.Equal("class", missing.Input);
        }

        [Fact]
        public async Task ServerPhpGivesUserCoursesImagesAndLessonsWhoseMediaNeedsTheToken()
        {
            var token = (await Login("A")).token;
            var user = await _api.GetUserInfo(token);
            Assert.Equal(("student10", "سارة"), (user.username, user.firstname));
            Assert.Equal(new[] { 4, 5 }, (await _api.GetUserCourses(token, user.userid)).Select(c => c.id));

            using (var http = new HttpClient())
            {
                var image = await http.GetByteArrayAsync(await _api.GetUserCourseImageUrl(1, 5, token));
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, image.Take(4));

                var lesson = (await _api.GetUserLessons(4, token)).ConvertTo(token).First();
                Assert.Equal((401, 4), (lesson.Id, lesson.CourseId));
                var media = await http.GetAsync(lesson.Url);
                Assert.Equal(40960, media.Content.Headers.ContentLength);
                Assert.Equal(HttpStatusCode.Forbidden, (await http.GetAsync(lesson.Url.Replace(token, "stolen"))).StatusCode);
            }
        }

        [Fact]
        public async Task DevicesAreListedAndRemovedWhileRemovalsAreLeft()
        {
            var token = (await Login("A")).token;
            await Login("B");
            var devices = await _api.GetDevices(token, 2);
            Assert.Equal(new[] { "A", "B" }, devices.Devices.Select(d => d.UUID));
            Assert.False((await _api.GetDevices(token, 3)).Succeed);

            Assert.Equal(1, (await _api.RemoveDevice(token, 2, devices.Devices[1].Id)).NbRemoveDevices);
            await Login("C");
            Assert.Equal(0, (await _api.RemoveDevice(token, 2, Student.Devices.Single(d => d.UUID == "C").Id)).NbRemoveDevices);
            await Login("D");
            var refused = await _api.RemoveDevice(token, 2, Student.Devices.Single(d => d.UUID == "D").Id);
            Assert.Equal((false, "cannot_delete_device"), (refused.Succeed, refused.Error));
            Assert.Equal(new[] { "A", "D" }, Student.Devices.Select(d => d.UUID));
        }

        [Fact]
        public async Task SemesterDatesAndSubscriptionActivation()
        {
            var token = (await Login("A")).token;
            var semester = await _api.GetCurrentSemesterDates(token);
            Assert.Equal((new DateTime(2026, 9, 1), new DateTime(2027, 1, 31, 23, 59, 59)), (semester.DateBegin, semester.DateEnd));

            var request = new APIRequestSubscriptionActivation { UserID = "2", Token = token, Class = "10", Receipt = "", TransactionId = "T-1" };
            Assert.Equal("invalid_receipt", (await _api.SubscriptionActivation(request)).Error);
            request.Receipt = "receipt-1";
            Assert.True((await _api.SubscriptionActivation(request)).Succeed);
            Assert.Equal(("10", "T-1"), (Student.Subscription.Class, Student.Subscription.TransactionId));
        }

        [Fact]
        public async Task LessonDownloaderWritesTheLessonOrStopsAtTheLimit()
        {
            var (app, files) = await SignedInApp();
            var lessons = (await _api.GetUserLessons(4, app.Token)).ConvertTo(app.Token);
            lessons.AddRange((await _api.GetUserLessons(5, app.Token)).ConvertTo(app.Token));
            var completed = new List<LessonDownloaderEventArgs>();

            var downloader = app.GetLessonDownloader(lessons.Single(l => l.Id == 501));
            downloader.Completed += (s, e) => completed.Add(e);
            var progress = new ProgressRecorder();
            Assert.True((await _api.CheckDownloadLesson(app.Token, 2, 501)).Succeed);
            await downloader.Start(progress);
            Assert.False(completed.Single().Failed);
            Assert.Equal(20480, new FileInfo(files.NativePath("2/lessons/501.mp4")).Length);
            Assert.True(files.Exists("2/lessons/501.info"));
            Assert.Contains(progress, p => p > 0 && p < 1);
            Assert.Contains(1f, progress);
            Assert.Equal(1, Student.Downloads[501]);

            Assert.True((await _api.IncrementDownloadLesson(app.Token, 2, 401)).Succeed);
            Assert.True((await _api.IncrementDownloadLesson(app.Token, 2, 401)).Succeed);
            Assert.Equal("cannot_download", (await _api.IncrementDownloadLesson(app.Token, 2, 401)).Error);
            Assert.Equal("cannot_download", (await _api.CheckDownloadLesson(app.Token, 2, 401)).Error);
            completed.Clear();
            downloader = app.GetLessonDownloader(lessons.Single(l => l.Id == 401));
            downloader.Completed += (s, e) => completed.Add(e);
            await downloader.Start();
            Assert.True(completed.Single().Failed);
            Assert.IsType<ExeedLessonDownloadingException>(completed.Single().Error);
            Assert.False(files.Exists("2/lessons/401.mp4") || files.Exists("2/lessons/401.info"));
        }

        [Fact]
        public async Task ErrorReportsWaitWhileThePortalIsUnreachableAndAreSentOnceItIs()
        {
            var (app, files) = await SignedInApp();
            var errors = new ErrorService(_api, files, new Phone());
            await errors.TrackError(new InvalidOperationException("sent at once"), 2);
            Assert.Equal("sent at once", _portal.State.ErrorReports.Single().ErrorMessage);

            _portal.Stop();
            await errors.TrackError(new InvalidOperationException("kept"), 2);
            Assert.Single(files.GetFilesIn("errors"));

            _portal = PortalServer.Start();
            Assert.True(await app.CheckConnectivity());
            Assert.Equal(("kept", 2), (_portal.State.ErrorReports.Single().ErrorMessage, _portal.State.ErrorReports.Single().UserId));
            Assert.Empty(files.GetFilesIn("errors"));
        }

        /// <summary>
        /// The app's services on a fresh device folder, signed in as student10 the way LoginViewModel does.
        /// </summary>
        private async Task<(ApplicationService, MvxFileStore)> SignedInApp()
        {
            MvxIoCProvider.Initialize();
            Mvx.IoCProvider.RegisterSingleton<IToastService>(new ToastService());
            var files = new MvxFileStore(Path.Combine(Path.GetTempPath(), "lorveRix-portal-" + Guid.NewGuid().ToString("N")));
            var messenger = new MvxMessengerHub();
            var phone = new Phone();
            var app = new ApplicationService(files, new DataEncryptor(), messenger, new ErrorService(_api, files, phone), phone, phone, _api, new SubscriptionService(_api, files, messenger));
            await app.Initialize();
            app.Token = (await Login(phone.UUID)).token;
            await app.StoreKey(app.Token);
            await app.StoreUserCredentials(new UserCredentials { Username = "student10", Password = "Student10", UserId = 2 });
            return (app, files);
        }

        /// <summary>
        /// The phone the services run on.
        /// </summary>
        private class Phone : ISystemInfoService, IStorageService
        {
            public string UUID => "test-phone";
            public string AppID => "com.lorverix.app";
            public string Name => "Test phone";
            public string Model => "A50";
            public string Platform => "Android";
            public string Version => "14";
            public string AppVersion => "1.0";
            public string VideoExtention => "mp4";
            public string EmptyCoursesListOnlineModeMessage => "";
            public Task<ulong> GetFreeSpace() => Task.FromResult(1UL << 40);
        }

        /// <summary>
        /// Keeps each progress report as it comes.
        /// </summary>
        private class ProgressRecorder : List<float>, IProgress<float>
        {
            public void Report(float value)
            {
                lock (this)
                {
                    Add(value);
                }
            }
        }
    }
}
