// Stands in for MvvmCross.ViewModels: view models, application and app start, notify tasks, collections, interactions, requests.
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace MvvmCross.ViewModels
{
    /// <summary>A view model with its view's lifecycle.</summary>
    public interface IMvxViewModel
    {
        void Prepare();
        Task Initialize();
        void ViewCreated();
        void ViewAppeared();
        void ViewDestroy(bool viewFinishing = true);
    }

    /// <summary>A view model that takes a navigation parameter.</summary>
    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    /// <summary>Base view model; lifecycle members do nothing unless overridden.</summary>
    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
        public virtual void ViewCreated() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
    }

    /// <summary>View model holding the navigation service.</summary>
    public abstract class MvxNavigationViewModel : MvxViewModel
    {
        protected MvxNavigationViewModel(IMvxLogProvider logProvider, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }
    }

    /// <summary>The app object set up at start.</summary>
    public interface IMvxApplication
    {
        void Initialize();
    }

    /// <summary>Base app: Initialize registers services and the app start.</summary>
    public abstract class MvxApplication : IMvxApplication
    {
        public virtual void Initialize() { }

        protected void RegisterCustomAppStart<TMvxAppStart>() where TMvxAppStart : class, IMvxAppStart
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxAppStart, TMvxAppStart>();
        }
    }

    /// <summary>Opens the first screen.</summary>
    public interface IMvxAppStart
    {
        Task StartAsync();
    }

    /// <summary>Base app start: navigates to the first view model.</summary>
    public abstract class MvxAppStart : IMvxAppStart
    {
        protected MvxAppStart(IMvxApplication application, IMvxNavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected IMvxNavigationService NavigationService { get; }

        public Task StartAsync() => NavigateToFirstViewModel();

        protected virtual Task NavigateToFirstViewModel(object hint = null) => Task.CompletedTask;
    }

    /// <summary>Watches a task and hands its exception to the given handler.</summary>
    public class MvxNotifyTask
    {
        private MvxNotifyTask(Task task, Action<Exception> onException)
        {
            Watch(task, onException);
        }

        public static MvxNotifyTask Create(Func<Task> func, Action<Exception> onException) => Create(Run(func), onException);

        public static MvxNotifyTask Create(Task task, Action<Exception> onException) => new MvxNotifyTask(task, onException);

        private static async Task Run(Func<Task> func) => await func();

        private static async Task Watch(Task task, Action<Exception> onException)
        {
            try
            {
                await task;
            }
            catch (Exception exception)
            {
                onException?.Invoke(exception);
            }
        }
    }

    /// <summary>Observable collection built from a list.</summary>
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        public MvxObservableCollection() { }

        public MvxObservableCollection(IEnumerable<T> items) : base(items) { }
    }

    /// <summary>A request from the view model to its view.</summary>
    public interface IMvxInteraction<T>
    {
        event EventHandler<MvxValueEventArgs<T>> Requested;
    }

    /// <summary>Raises a request to whichever view listens.</summary>
    public class MvxInteraction<T> : IMvxInteraction<T>
    {
        public event EventHandler<MvxValueEventArgs<T>> Requested;

        public void Raise(T request) => Requested?.Invoke(this, new MvxValueEventArgs<T>(request));
    }

    /// <summary>A request to the presenter to show a view model.</summary>
    public class MvxViewModelRequest
    {
    }

    /// <summary>Asks the presenter to show an already built view model.</summary>
    public class MvxViewModelInstanceRequest : MvxViewModelRequest
    {
        public MvxViewModelInstanceRequest(IMvxViewModel viewModelInstance)
        {
            ViewModelInstance = viewModelInstance;
        }

        public IMvxViewModel ViewModelInstance { get; }
    }
}
