// Stands in for MvvmCross.Presenters: the presenter interface and a stack presenter driving the view lifecycle.
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MvvmCross.Presenters
{
    /// <summary>Shows and closes views for view models.</summary>
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>Keeps the shown view models as a stack, the top one being on screen.</summary>
    public class MvxStackViewPresenter : IMvxViewPresenter
    {
        private readonly List<IMvxViewModel> _stack = new List<IMvxViewModel>();

        /// <summary>Screens change one at a time, as on the phone's UI thread.</summary>
        private readonly object _uiThread = new object();

        public event EventHandler Changed;

        public IReadOnlyList<IMvxViewModel> Stack
        {
            get { lock (_stack) return _stack.ToList(); }
        }

        public IMvxViewModel Top
        {
            get { lock (_stack) return _stack.LastOrDefault(); }
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewModel = ((MvxViewModelInstanceRequest)request).ViewModelInstance;
            lock (_uiThread)
            {
                lock (_stack) _stack.Add(viewModel);
                OnShown(viewModel);
                Changed?.Invoke(this, EventArgs.Empty);
            }
            return Task.FromResult(true);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            lock (_uiThread)
            {
                IMvxViewModel top;
                lock (_stack)
                {
                    var wasTop = _stack.LastOrDefault() == viewModel;
                    if (!_stack.Remove(viewModel)) return Task.FromResult(false);
                    top = wasTop ? _stack.LastOrDefault() : null;
                }
                OnClosed(viewModel);
                if (top != null) OnRevealed(top);
                Changed?.Invoke(this, EventArgs.Empty);
            }
            return Task.FromResult(true);
        }

        public virtual Task<bool> Back()
        {
            var top = Top;
            return top == null ? Task.FromResult(false) : Close(top);
        }

        protected virtual void OnShown(IMvxViewModel viewModel)
        {
            viewModel.ViewCreated();
            viewModel.ViewAppeared();
        }

        /// <summary>The view model under a closed top one is on screen again.</summary>
        protected virtual void OnRevealed(IMvxViewModel viewModel)
        {
            viewModel.ViewAppeared();
        }

        protected virtual void OnClosed(IMvxViewModel viewModel)
        {
            viewModel.ViewDestroy(true);
        }
    }
}
