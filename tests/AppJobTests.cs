using Android.Widget;
using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.ViewModels;
using lorveRix.Core.ViewModels.Guides;
using lorveRix.Droid.Views;
using MvvmCross;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using Plugin.InAppBilling;
using Stubs;
using Stubs.Android;
using Stubs.Portal;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// The jobs after sign-in (the course screen's is in HeadTests), each reached from the app's start as the user does.
    /// </summary>
    public class AppJobTests : AppHarness
    {
        [Fact]
        public void GuidesShowTheDownloadPageThenTheDevicesPage()
        {
            // Opening the guides from the menu lands on the download-lessons page, whose fragment
            // must show text before its contents are checked.
            var page = OpenFromMenu<DownloadLessonsViewModel>(m => m.GoGuideView());
            Assert.Contains("50", WaitFor(() => Shown(page)));

            // The guides container is on the stack exactly once; after its devices command runs,
            // the download page must no longer be on the stack.
            Phone.Presenter.Stack.OfType<GuidesViewModel>().Single().ShowDevicesManagementCommand.Execute();
            var devices = Screen<DevicesManagementViewModel>();
            Assert.Equal(devices.Content, WaitFor(() => Shown(devices)));
            Assert.DoesNotContain(page, Phone.Presenter.Stack);
        }

        [Theory]
        [InlineData("10")]
        [InlineData("none")]
        public void HomeListsTheClassCoursesWithImages_OpensACourseAndTheMenu(string @class)
        {
            // The student's class decides which courses the portal returns, and "none" is expected
            // to give an empty list.
            lock (Portal.State) Student.Class = @class;
            lock (Portal.State) Portal.State.Classes[0].Courses[1].Image = null; // course 5 has no overview image
            var home = SignIn();
            if (@class == "none")
            {
                // With no courses, Home shows the online empty-list message taken from the system
                // info service.
                Assert.Empty(home.Courses);
                Assert.Equal(Mvx.IoCProvider.Resolve<ISystemInfoService>().EmptyCoursesListOnlineModeMessage, home.EmptyMessage);
                return;
            }
            // Course 4 keeps its portal image as an absolute URL on the portal host, while the
            // nulled image gives a null URL rather than an empty or default one.
            Assert.Equal(new[] { 4, 5 }, home.Courses.Select(c => c.Id));
            Assert.Equal(new[] { "http://127.0.0.1/portal/pluginfile.php/course/4/math10.png", null }, home.Courses.Select(c => c.ImageUrl));
            // The list is also written to the student's folder in DataDir.
            Assert.True(Stored("2/courses."));

            // Course 5 holds the single lesson 501; Back then returns to Home, whose menu command
            // must open the menu screen.
            Assert.Equal(new[] { 501 }, OpenCourse(home, 5).Lessons.Select(l => l.Id));
            Phone.Back();
            Screen<HomeViewModel>().OpenMenuCommand.Execute();
            Screen<MenuViewModel>();
        }

        [Fact]
        public void DownloadALessonCountedByThePortal_RefusedOverTheLimit_AndDeleteIt()
        {
            var course = OpenCourse(SignIn(), 4);
            var lesson = course.Lessons.Single(l => l.Id == 401);
            var progress = new List<float>();
            // The handler runs on whatever thread raises PropertyChanged during the download, so
            // the list is guarded by the same lock the assertion takes.
            lesson.PropertyChanged += (s, e) => { lock (progress) if (e.PropertyName == nameof(lesson.Progress)) progress.Add(lesson.Progress); };
            Download(lesson);
            Line("toast", string.Format(Messages.DownloadingLessonCompletedMessage, lesson.Title));
            // Progress must pass through at least one value strictly between 0 and 1 and must
            // reach exactly 1, so a download that jumps straight to done fails.
            lock (progress) Assert.True(progress.Any(p => p > 0 && p < 1) && progress.Contains(1f));
            // The media file lands in the student's lessons folder next to a .info file, and the
            // portal records this as the lesson's first download.
            Assert.Equal(40960, new FileInfo(Path.Combine(DataDir, "2/lessons/401.mp4")).Length);
            Assert.True(Stored("2/lessons/401.info"));
            Assert.Equal(1, Student.Downloads[401]);

            // Until waits for NotDownload to turn true before the test checks that both the media
            // and its .info file are gone.
            lesson.DeleteCommand.Execute();
            Until(() => lesson.NotDownload);
            Assert.False(Stored("2/lessons/401.mp4") || Stored("2/lessons/401.info"));

            // Setting the portal's count for lesson 402 to 2 makes it refuse the next download.
            // The alert prefixes the lesson title, no file is written, the lesson stays
            // undownloaded and the count stays at 2.
            lock (Portal.State) Student.Downloads[402] = 2;
            var refused = course.Lessons.Single(l => l.Id == 402);
            refused.DownloadCommand.Execute();
            Line("alert", refused.Title + ": " + Messages.ExeedLessonDownloadingMessage);
            Assert.Equal((false, true, 2), (Stored("2/lessons/402.mp4"), refused.NotDownload, Student.Downloads[402]));
        }

        [Fact]
        public void DeletingALessonOfflineKeepsTheSelectedOneSelected()
        {
            var course = OpenCourse(SignIn(), 4);
            // Every lesson of course 4 is downloaded so that, after an offline relaunch, Home
            // lists exactly one course and its lessons are still there.
            course.Lessons.ToList().ForEach(Download);
            Network(false);
            Launch();
            course = OpenCourse(Screen<HomeViewModel>(h => h.Courses?.Count == 1), 4);
            var second = course.Lessons[1];
            // Playing the second lesson selects index 1. Deleting the first then shifts the list,
            // so the selection must move to index 0 and still point at the same lesson object.
            course.PlayLessonCommand.Execute(second);
            Until(() => course.SelectedLessonIndex == 1);
            course.Lessons[0].DeleteCommand.Execute();
            Until(() => course.Lessons.Count == 1);
            Assert.Equal((0, second), (course.SelectedLessonIndex, course.Lessons[0]));
        }

        [Fact]
        public void MenuOpensProfileSettingsAboutGuidesAndSubscription()
        {
            var menu = OpenFromMenu<MenuViewModel>(m => { });
            var entries = new (Action, Type)[]
            {
                (menu.GoProfileView, typeof(ProfileViewModel)),
                (menu.GoSettingsView, typeof(SettingsViewModel)),
                (menu.GoAboutView, typeof(AboutViewModel)),
                (menu.GoGuideView, typeof(GuidesViewModel)),
                (menu.GoSubscriptionView, typeof(SubscriptionViewModel)),
            };
            foreach (var (open, screen) in entries)
            {
                // The stack depth before each open is the index where the new screen is expected,
                // so each entry must push its screen on top of what is already shown.
                var shown = Phone.Presenter.Stack.Count;
                open();
                Until(() => Phone.Presenter.Stack.ElementAtOrDefault(shown)?.GetType() == screen);
            }
        }

        [Fact]
        public void ProfileShowsNameIdAndAccount_LogOutReturnsToLogin_SigningInAgainOpensHome()
        {
            var profile = OpenFromMenu<ProfileViewModel>(m => m.GoProfileView());
            // The info alert shows the account's username and password after the localized
            // heading.
            Assert.Equal(("سارة أحمد", "2"), (profile.FullName, profile.UserId));
            profile.ShowInfoCommand.Execute();
            Line("alert", $"{Messages.AccountInformationText}: إسم المستخدم : student10{Environment.NewLine}كلمة المرور : Student10");

            // Logging out takes the profile off the stack, lands on Login and deletes both stored
            // session files.
            profile.LogoutCommand.Execute();
            var login = Screen<LoginViewModel>();
            Assert.DoesNotContain(profile, Phone.Presenter.Stack);
            Assert.False(Stored("userInfo1.") || Stored("userInfo2."));

            // Signing in again opens Home: Welcome is shown once.
            login.Username = "student10";
            login.Password = "Student10";
            login.LoginCommand.Execute();
            Screen<HomeViewModel>();
        }

        [Theory]
        [InlineData(false, 0, "[toast] " + Messages.RemoveDevicesOneChanceMessage)]
        [InlineData(false, 2, "[alert] " + Messages.RemoveDeviceExeedMessage)]
        [InlineData(true, 1, "[toast] " + Messages.RemoveDevicesZeroChanceMessage)]
        public void DevicesMarkThisOne_RemovingOneAfterConfirmingSaysTheChancesLeft(bool thisOne, int removalsDone, string line)
        {
            // With a second registered device there are two entries, and the current one has the
            // marker appended to its id.
            AddDevice("other-phone");
            var settings = OpenFromMenu<SettingsViewModel>(m => m.GoSettingsView());
            Line("toast", Messages.RemoveDevicesTips);
            Assert.Equal(new[] { "90", "91(الحالي)" }, settings.Devices.Select(d => d.Id + d.CurrentDevice));

            // The number of removals already made sets the outcome. With 0 done, removing the
            // other device leaves 1 device. With 2 done, the portal refuses with an alert and both
            // devices stay. With 1 done, removing this device leaves 1 and ends the session.
            lock (Portal.State) Student.Removals = removalsDone;
            settings.RemoveDeviceCommand.Execute(settings.Devices.Single(d => d.IsCurrent == thisOne));
            // The removal asks for confirmation first, and Answer(true) accepts it.
            Answer(true);
            Until(() => DeviceScreen.Lines.Contains(line));
            // Worked: a removalsDone of 0 or 1 leaves 1 device, and 2 leaves both devices.
            var left = removalsDone < 2 ? 1 : 2;
            Assert.Equal(left, ReadPortal(p => Student.Devices.Count));
            // Removing the current device signs the student out: Login shows and the stored
            // session file is gone.
            if (thisOne)
            {
                Screen<LoginViewModel>();
                Assert.False(Stored("userInfo1."));
            }
            Assert.Equal(left, settings.Devices.Count);
        }

        [Fact]
        public void AboutShowsTheVersion_OpensEachLink_AndShares()
        {
            var about = OpenFromMenu<AboutViewModel>(m => m.GoAboutView());
            // Each social link must open the browser on its URL from Messages, and sharing hands a
            // fixed page address to the share sheet.
            Assert.Equal("1.0", about.Version);
            foreach (var (link, url) in new[] { (about.OpenTwitterCommand, Messages.TwitterUrl), (about.OpenInstagramCommand, Messages.InstagramUrl), (about.OpenFacebookCommand, Messages.FacebookUrl), (about.OpenYoutubeCommand, Messages.YoutubeUrl) })
            {
                link.Execute();
                Line("browser", url);
            }
            about.ShareCommand.Execute();
            Line("share", "https://www.learning-portal.example/mod/page/view.php?id=2225");
        }

        [Fact]
        public void SubscriptionNeedsAClass_UnpaidFails_PaidIsActivatedByThePortal()
        {
            var subscription = OpenFromMenu<SubscriptionViewModel>(m => m.GoSubscriptionView());
            // Without a chosen class, subscribing only raises an alert. With a class chosen, the
            // confirmation is accepted but the billing stub refuses payment, so the portal records
            // no subscription.
            Assert.Equal("USD 9.99", subscription.Price);
            subscription.SubscribeCommand.Execute();
            Line("alert", Messages.YouHaveToChooseClass);

            subscription.Class = "10";
            subscription.SubscribeCommand.Execute();
            Answer(true);
            Line("alert", Messages.SubscriptionPaymentFailedMessage);
            Assert.False(subscription.Done);
            Assert.Null(ReadPortal(p => Student.Subscription));

            ((InAppBillingImplementation)CrossInAppBilling.Current).PaysForTests = true;
            // Once the billing stub is set to pay, the portal activates the subscription for class
            // 10 and the app stores it under the student's folder.
            subscription.SubscribeCommand.Execute();
            Answer(true);
            Until(() => subscription.Done);
            Assert.Equal("10", Student.Subscription.Class);
            Assert.True(Stored("2/subscription."));
        }

        [Fact]
        public void UnhandledErrorsAreSent_OrKeptUntilThePortalIsReachable()
        {
            SignIn();
            // With the portal up, the crash is reported at once and tagged with the signed-in
            // user's id 2.
            LoseTask("sent at once", () => ReadPortal(p => p.ErrorReports.Any(r => r.ErrorMessage.Contains("sent at once") && r.UserId == 2)));

            // With the portal stopped, the report is instead kept as a .err file in the errors
            // folder of DataDir.
            Portal.Stop();
            var errors = Path.Combine(DataDir, "errors");
            LoseTask("kept", () => Directory.Exists(errors) && Directory.GetFiles(errors, "*.err").Any(f => File.ReadAllText(f).Contains("kept")));

            // After a fresh portal start and a relaunch, the kept report is sent and the folder
            // emptied, while auto sign-in still reaches Home.
            Portal = PortalServer.Start();
            Launch();
            Until(() => ReadPortal(p => p.ErrorReports.Any(r => r.ErrorMessage.Contains("kept"))) && Directory.GetFiles(errors).Length == 0);
            Screen<HomeViewModel>();
        }

        [Fact]
        public void UnderFiftyMegabytesWarns_LosingTheNetworkClosesTheCourseAndIsToasted_RegainingItToo()
        {
            // 49 << 20 is 49 × 1,048,576 = 51,380,224 bytes, just under the fifty megabytes the
            // test name gives, so launch toasts the disk warning. The value is reset to null
            // before the rest of the test runs.
            Phone.FreeSpace = 49L << 20;
            Launch();
            Line("toast", Messages.DiskFullWarningMessage);
            Phone.FreeSpace = null;

            OpenCourse(SignIn(), 4);
            // Losing the network while a course is open closes it back to Home with a toast, and
            // regaining the network toasts again.
            Network(false);
            Screen<HomeViewModel>();
            Line("toast", Messages.NoConnectionMessage);
            Network(true);
            Line("toast", Messages.ConnectionMessage);
        }

        [Fact]
        public void SemesterIsFetchedStoredEncryptedAndLoadedBack()
        {
            SignIn();
            // The stored semester file must not contain the year in plain text. After an offline
            // relaunch, the service must still return the exact begin and end dates, so they come
            // back from that file.
            Assert.DoesNotContain("2026", File.ReadAllText(Path.Combine(DataDir, "semeste.")));
            Network(false);
            Launch();
            Screen<HomeViewModel>();
            var semester = Mvx.IoCProvider.Resolve<IApplicationService>().CurrentSemester;
            Assert.Equal((new DateTime(2026, 9, 1), new DateTime(2027, 1, 31, 23, 59, 59)), (semester.DateBegin, semester.DateEnd));
        }

        /// <summary>The text of a guide page, as its fragment shows it in the guides screen.</summary>
        private static string Shown(IMvxViewModel page) => (Phone.Presenter.ViewOf(page) as MvxFragment)?.View is TextView text && text.Text?.Length > 0 ? text.Text : null;

        /// <summary>
        /// An exception on a task nobody waits for: the runtime raises it once the task is collected (the thread that ran
        /// it has ended, so no stack holds it); then the app reports it.
        /// </summary>
        private static void LoseTask(string message, Func<bool> reported)
        {
            // RunSynchronously stores the thrown exception in the task instead of rethrowing it.
            // The thread therefore ends normally, and once it has, nothing references the faulted
            // task.
            var thread = new Thread(() => new Task(() => throw new InvalidOperationException(message)).RunSynchronously());
            thread.Start();
            thread.Join();
            Until(() =>
            {
                // A faulted task whose exception was never observed raises
                // TaskScheduler.UnobservedTaskException when it is finalized. Each poll collects
                // and waits for finalizers again until the app's crash line appears.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return DeviceScreen.Lines.Any(l => l.StartsWith("[crash]") && l.Contains(message));
            });
            // Only after the crash line appears is the caller's check run, whether the report was
            // sent or kept.
            Until(reported);
        }
    }
}
