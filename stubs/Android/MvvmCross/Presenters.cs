// Stands in for MvvmCross.Platforms.Android.Presenters: the Android view presenter.
using Android.App;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace MvvmCross.Platforms.Android.Presenters
{
    /// <summary>
    /// Shows the head's view for a view model where the head has one (the activity or fragment whose view model type it is):
    /// an activity is created with the view model and run through its lifecycle, the one below ends if it is NoHistory;
    /// a fragment goes into its host activity's content, replacing the fragment there. Other view models keep the stack
    /// presenter's behaviour. Activities holds the activities alive, the last on top.
    /// </summary>
    public class MvxAndroidViewPresenter : MvxStackViewPresenter, IMvxAndroidCurrentTopActivity
    {
        private readonly Dictionary<Type, Type> _viewTypes = new Dictionary<Type, Type>();
        private readonly List<Activity> _activities = new List<Activity>();
        private readonly Dictionary<IMvxViewModel, object> _views = new Dictionary<IMvxViewModel, object>();

        public MvxAndroidViewPresenter(Assembly viewAssembly)
        {
            foreach (var type in viewAssembly.GetTypes().Where(t => !t.IsAbstract))
            {
                for (var b = type; b != null; b = b.BaseType)
                {
                    if (b.IsGenericType && (b.GetGenericTypeDefinition() == typeof(MvxActivity<>) || b.GetGenericTypeDefinition() == typeof(MvxFragment<>)))
                    {
                        _viewTypes[b.GetGenericArguments()[0]] = type;
                    }
                }
            }
        }

        public IReadOnlyList<Activity> Activities
        {
            get { lock (_activities) return _activities.ToList(); }
        }

        public Activity Activity => Activities.LastOrDefault();

        /// <summary>The activity or fragment showing the view model, or null when the head has no view for it.</summary>
        public object ViewOf(IMvxViewModel viewModel)
        {
            lock (_views) return _views.TryGetValue(viewModel, out var view) ? view : null;
        }

        internal void StartActivity(Activity activity)
        {
            lock (_activities) _activities.Add(activity);
            activity.Create();
        }

        protected override void OnShown(IMvxViewModel viewModel)
        {
            _viewTypes.TryGetValue(viewModel.GetType(), out var viewType);
            var presentation = viewType?.GetCustomAttribute<MvxFragmentPresentationAttribute>();
            var host = presentation == null ? null : Activities.OfType<MvxActivity>().LastOrDefault(a => a.ViewModel?.GetType() == presentation.ActivityHostViewModelType);
            if (host != null)
            {
                var container = host.FindViewById<ViewGroup>(presentation.FragmentContentId);
                IMvxViewModel replaced;
                lock (_views) replaced = _views.FirstOrDefault(p => (p.Value as MvxFragment)?.Container == container).Key;
                if (replaced != null)
                {
                    Close(replaced);
                }
                var fragment = (MvxFragment)Activator.CreateInstance(viewType);
                fragment.ViewModel = viewModel;
                lock (_views) _views[viewModel] = fragment;
                fragment.Attach(host, container);
                return;
            }
            Leave();
            if (viewType == null || presentation != null)
            {
                base.OnShown(viewModel);
                return;
            }
            var activity = (MvxActivity)Activator.CreateInstance(viewType);
            activity.ViewModel = viewModel;
            lock (_views) _views[viewModel] = activity;
            StartActivity(activity);
        }

        protected override void OnClosed(IMvxViewModel viewModel)
        {
            var view = ViewOf(viewModel);
            lock (_views) _views.Remove(viewModel);
            if (view is MvxFragment fragment)
            {
                fragment.Detach();
            }
            else if (view is Activity activity)
            {
                lock (_activities) _activities.Remove(activity);
                activity.Destroy();
            }
            else
            {
                base.OnClosed(viewModel);
            }
        }

        /// <summary>The back key: a fragment kept off the back stack leaves with its host activity.</summary>
        public override async Task<bool> Back()
        {
            if (ViewOf(Top) is MvxFragment fragment && fragment.GetType().GetCustomAttribute<MvxFragmentPresentationAttribute>()?.AddToBackStack == false)
            {
                await Close(Top);
            }
            return await base.Back();
        }

        /// <summary>The revealed screen appears (its activity resumes), unless another opened over it meanwhile.</summary>
        protected override void OnRevealed(IMvxViewModel viewModel)
        {
            if (Top != viewModel)
            {
                return;
            }
            if (ViewOf(viewModel) is Activity activity)
            {
                activity.Resume();
            }
            else
            {
                base.OnRevealed(viewModel);
            }
        }

        /// <summary>A NoHistory activity on top ends as another screen opens over it.</summary>
        private void Leave()
        {
            var top = Activity;
            if (top?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            {
                lock (_activities) _activities.Remove(top);
                top.Destroy();
            }
        }
    }
}
