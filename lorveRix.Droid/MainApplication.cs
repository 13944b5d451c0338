using Android.App;

using MvvmCross.Platforms.Android.Views;

using lorveRix.Core;

namespace lorveRix.Droid
{
    /// <summary>
    /// The app's Application class: on creation it runs Setup, which creates and initializes the core's App.
    /// </summary>
    [Application]
    public class MainApplication : MvxAndroidApplication<Setup, App>
    {
    }
}
