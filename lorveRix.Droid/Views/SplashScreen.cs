using Android.App;

using MvvmCross.Platforms.Android.Views;

namespace lorveRix.Droid.Views
{
    /// <summary>
    /// The launcher activity: it starts the app's first screen and leaves no history behind.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, NoHistory = true, Theme = "@style/AppTheme")]
    public class SplashScreen : MvxSplashScreenActivity
    {
    }
}
