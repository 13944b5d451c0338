// Stands in for the phone itself (no library): what the system and the user's hands do to the app.
using Android.App;
using Android.Content.Res;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Stubs.Android
{
    /// <summary>
    /// The phone: launches the head's app (its [Application] class, then its MainLauncher activity), turns the device and
    /// presses back. The screens are read from Presenter: Top (the view model on screen), ViewOf(Top) (its activity or
    /// fragment, null where the head has no view), Activities, and Changed.
    /// </summary>
    public static class Phone
    {
        public static MvxAndroidViewPresenter Presenter => (MvxAndroidViewPresenter)Mvx.IoCProvider.Resolve<IMvxViewPresenter>();

        /// <summary>The phone's free storage in bytes when set (a nearly full phone); null: the free space of the machine's drive.</summary>
        public static long? FreeSpace { get; set; }

        /// <summary>Starts the app of the head assembly; the app start then runs in the background.</summary>
        public static Application Launch(Assembly head)
        {
            var types = head.GetTypes();
            Resources.System = new Resources(types.First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null));
            var application = (Application)Activator.CreateInstance(types.First(t => t.IsDefined(typeof(ApplicationAttribute))));
            Application.Context = application;
            application.OnCreate();
            Presenter.StartActivity((Activity)Activator.CreateInstance(types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
            return application;
        }

        /// <summary>Turns the device: the configuration changes and each live activity is told.</summary>
        public static void Rotate(Orientation orientation)
        {
            Resources.System.Configuration.Orientation = orientation;
            foreach (var activity in Presenter.Activities)
            {
                activity.OnConfigurationChanged(Resources.System.Configuration);
            }
        }

        /// <summary>The back key: closes the screen on top.</summary>
        public static Task<bool> Back() => Presenter.Back();
    }
}
