// Stands in for MvvmCross.Platforms.Android.Core: MvxAndroidSetup.
using Android.App;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Core
{
    /// <summary>
    /// Creates the IoC container, registers MvvmCross's services (log, dispatcher, messenger, file store on the app's files
    /// folder, navigation, the Android presenter for the views of the setup's assembly), runs the head's registrations,
    /// then creates the app and runs its Initialize.
    /// </summary>
    public abstract class MvxAndroidSetup<TApplication> where TApplication : class, IMvxApplication, new()
    {
        public virtual void Initialize()
        {
            var ioc = MvxIoCProvider.Initialize();
            ioc.RegisterSingleton<IMvxLogProvider>(new MvxLogProvider());
            ioc.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(new MvxMainThreadAsyncDispatcher());
            ioc.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            ioc.RegisterSingleton<IMvxFileStore>(new MvxFileStore(Application.Context.FilesDir.AbsolutePath));
            ioc.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            var presenter = new MvxAndroidViewPresenter(GetType().Assembly);
            ioc.RegisterSingleton<IMvxViewPresenter>(presenter);
            ioc.RegisterSingleton<IMvxAndroidCurrentTopActivity>(presenter);
            InitializeFirstChance();
            var app = new TApplication();
            ioc.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();
        }

        /// <summary>The head's registrations, before the app initializes.</summary>
        protected virtual void InitializeFirstChance()
        {
        }
    }
}
