using Acr.UserDialogs;
using Com.Google.Android.Exoplayer2.UI;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.ViewModels;
using lorveRix.Droid;
using lorveRix.Droid.Views;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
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

namespace lorveRix.Tests
{
    /// <summary>
    /// Runs the app through its own start on the phone stand-in, against a fresh portal stand-in and a fresh device
    /// folder per test, and waits (with a timeout) for what the user would see. The tests share one process, so the
    /// apps a test started are ended with it.
    /// </summary>
    public abstract class AppHarness : IDisposable
    {
        private readonly List<IMvxIoCProvider> _launched = new List<IMvxIoCProvider>();

        protected AppHarness()
        {
            Environment.SetEnvironmentVariable("DEVICE_DATA_DIR", DataDir);
            DeviceScreen.Clear();
        }

        protected PortalServer Portal { get; set; } = PortalServer.Start();

        protected string DataDir { get; } = Path.Combine(Path.GetTempPath(), "lorveRix-test-" + Guid.NewGuid().ToString("N"));

        protected PortalUser Student => Portal.State.Users.Single(u => u.Id == 2);

        protected static IMvxViewModel Top => Phone.Presenter.Top;

        public virtual void Dispose()
        {
            foreach (var app in _launched)
            {
                var start = app.Resolve<IMvxAppStart>();
                AppDomain.CurrentDomain.UnhandledException -= Handler<UnhandledExceptionEventHandler>(start, "CurrentDomain_UnhandledException");
                TaskScheduler.UnobservedTaskException -= Handler<EventHandler<UnobservedTaskExceptionEventArgs>>(start, "TaskScheduler_UnobservedTaskException");
                CrossConnectivity.Current.ConnectivityChanged -= Handler<ConnectivityChangedEventHandler>(app.Resolve<IApplicationService>(), "ConnectivityChanged");
            }
            Portal.Stop();
            Network(true);
            ((InAppBillingImplementation)CrossInAppBilling.Current).PaysForTests = false;
            Phone.FreeSpace = null;
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
                // A file still being written; the temp folder keeps it.
            }
        }

        /// <summary>The app's handler on a process-wide event, which leaves it when the app's process ends.</summary>
        private static T Handler<T>(object target, string method) where T : Delegate => (T)Delegate.CreateDelegate(typeof(T), target, method);

        /// <summary>Starts the app anew, as after its process ended; Dispose ends the apps the test started.</summary>
        protected void Launch()
        {
            Phone.Launch(typeof(MainApplication).Assembly);
            _launched.Add(Mvx.IoCProvider);
        }

        /// <summary>Polls the condition (an error counts as not yet: screens build on other threads) for up to 30 s.</summary>
        protected static void Until(Func<bool> condition)
        {
            for (var deadline = DateTime.Now.AddSeconds(30); !Holds(condition); Thread.Sleep(20))
            {
                if (DateTime.Now > deadline)
                {
                    condition();
                    throw new TimeoutException();
                }
            }
        }

        private static bool Holds(Func<bool> condition)
        {
            try
            {
                return condition();
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected static T WaitFor<T>(Func<T> probe) where T : class
        {
            T found = null;
            Until(() => (found = probe()) != null);
            return found;
        }

        /// <summary>Waits until the screen on top is a T (and ready, when asked).</summary>
        protected static T Screen<T>(Func<T, bool> ready = null) where T : class, IMvxViewModel
        {
            return WaitFor(() => Top is T screen && (ready == null || ready(screen)) ? screen : null);
        }

        /// <summary>Waits until the device screen shows the line "[kind] text".</summary>
        protected static void Line(string kind, string text) => Until(() => DeviceScreen.Lines.Contains($"[{kind}] {text}"));

        protected static void Network(bool on) => ((ConnectivityImplementation)CrossConnectivity.Current).SetConnected(on);

        /// <summary>The device user answers the open confirm.</summary>
        protected static void Answer(bool ok)
        {
            var dialogs = (UserDialogsImpl)UserDialogs.Instance;
            Until(() => dialogs.HasPendingConfirm);
            dialogs.Answer(ok);
        }

        protected T ReadPortal<T>(Func<PortalData, T> read)
        {
            lock (Portal.State) return read(Portal.State);
        }

        protected void AddDevice(string uuid)
        {
            lock (Portal.State) Student.Devices.Add(new PortalDevice { Id = 90 + Student.Devices.Count, UUID = uuid, Name = uuid, Platform = "Android", Token = uuid });
        }

        protected bool Stored(string file) => File.Exists(Path.Combine(DataDir, file));

        /// <summary>Starts the app and signs in as student10 from the Login screen; Welcome opens the first time.</summary>
        protected WelcomeViewModel SignInToWelcome()
        {
            Launch();
            var login = Screen<LoginViewModel>(l => l.IsConnected);
            login.Username = "student10";
            login.Password = "Student10";
            login.LoginCommand.Execute();
            return Screen<WelcomeViewModel>();
        }

        protected HomeViewModel SignIn()
        {
            SignInToWelcome().SkipCommand.Execute();
            return Screen<HomeViewModel>();
        }

        protected T OpenFromMenu<T>(Action<MenuViewModel> open) where T : class, IMvxViewModel
        {
            SignIn().OpenMenuCommand.Execute();
            open(Screen<MenuViewModel>());
            return Screen<T>();
        }

        /// <summary>Opens the course and waits until its screen is built (its player made).</summary>
        protected static CourseViewModel OpenCourse(HomeViewModel home, int id)
        {
            home.OpenCourseCommand.Execute(home.Courses.Single(c => c.Id == id));
            var view = WaitFor(() => Phone.Presenter.ViewOf(Top) as CourseView);
            Until(() => view.FindViewById<PlayerView>(Resource.Id.playerView).Player != null);
            return view.ViewModel;
        }

        protected static void Download(LessonListItemViewModel lesson)
        {
            lesson.DownloadCommand.Execute();
            Until(() => lesson.IsDownloaded);
        }
    }
}
