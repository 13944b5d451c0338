using Android.Widget;

using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace lorveRix.Droid.Common
{
    /// <summary>
    /// An activity whose layout holds a toolbar serving as its app bar.
    /// </summary>
    public abstract class ToolbaredActivity<TViewModel> : MvxActivity<TViewModel> where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Makes the toolbar of the given id the app bar; call it after SetContentView.
        /// </summary>
        protected void InitToolbar(int id)
        {
            SetActionBar(FindViewById<Toolbar>(id));
        }
    }
}
