// Stands in for MvvmCross.Platforms.Android.Views: MvxActivity, the splash screen base and MvxAndroidApplication.
using Android.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>An activity bound to its view model: SetContentView inflates with bindings, and the lifecycle drives the view model's.</summary>
    public class MvxActivity : Activity, IMvxBindingContextOwner
    {
        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => (IMvxViewModel)BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));

        internal override void OnCreated() => ViewModel?.ViewCreated();

        protected internal override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected internal override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsFinishing);
        }
    }

    /// <summary>An activity for one view model type.</summary>
    public class MvxActivity<TViewModel> : MvxActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>The launcher activity's base: once shown, it starts the registered app start, off the caller's thread.</summary>
    public class MvxSplashScreenActivity : MvxActivity
    {
        protected internal override void OnResume()
        {
            base.OnResume();
            Task.Run(() => Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync());
        }
    }

    /// <summary>The app's Application class: on creation it runs the setup, which creates and initializes the app.</summary>
    public abstract class MvxAndroidApplication<TMvxAndroidSetup, TApplication> : Application
        where TMvxAndroidSetup : MvxAndroidSetup<TApplication>, new()
        where TApplication : class, IMvxApplication, new()
    {
        public override void OnCreate()
        {
            base.OnCreate();
            new TMvxAndroidSetup().Initialize();
        }
    }
}
