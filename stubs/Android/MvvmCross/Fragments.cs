// Stands in for MvvmCross.Platforms.Android.Views.Fragments: MvxFragment.
using Android.App;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    /// <summary>A part of a host activity's screen bound to its view model; the presenter places its view in the host's container.</summary>
    public class MvxFragment : Java.Lang.Object, IMvxBindingContextOwner
    {
        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => (IMvxViewModel)BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public Activity Activity { get; private set; }

        public View View { get; private set; }

        internal ViewGroup Container { get; private set; }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        internal void Attach(Activity activity, ViewGroup container)
        {
            Activity = activity;
            Container = container;
            View = OnCreateView(activity.LayoutInflater, container, null);
            container.RemoveAllViews();
            container.AddView(View);
            ViewModel.ViewCreated();
            ViewModel.ViewAppeared();
        }

        internal void Detach()
        {
            Container.RemoveView(View);
            ViewModel.ViewDestroy(true);
        }
    }

    /// <summary>A fragment for one view model type.</summary>
    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
    }
}
