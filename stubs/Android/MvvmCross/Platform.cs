// Stands in for MvvmCross.Platforms.Android: the current top activity.
using Android.App;

namespace MvvmCross.Platforms.Android
{
    /// <summary>Gives the activity on top (dialogs show over it).</summary>
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }
}
