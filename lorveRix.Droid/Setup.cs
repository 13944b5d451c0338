using Acr.UserDialogs;

using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Core;

using lorveRix.Core;
using lorveRix.Core.Services.Interface;
using lorveRix.Droid.Services;

namespace lorveRix.Droid
{
    /// <summary>
    /// Registers the Android services the core's App needs before it initializes, and shows the dialogs over the top activity.
    /// </summary>
    public class Setup : MvxAndroidSetup<App>
    {
        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();

            Mvx.IoCProvider.RegisterSingleton<ISystemInfoService>(new SystemInfoService());
            Mvx.IoCProvider.RegisterSingleton<IStorageService>(new StorageService());

            UserDialogs.Init(() => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
        }
    }
}
