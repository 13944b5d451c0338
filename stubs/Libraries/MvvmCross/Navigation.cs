// Stands in for MvvmCross.Navigation: builds view models through IoC, runs their start-up and hands them to the presenter.
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace MvvmCross.Navigation
{
    /// <summary>Opens and closes screens by view model.</summary>
    public interface IMvxNavigationService
    {
        Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
        Task<bool> Close(IMvxViewModel viewModel);
    }

    /// <summary>Constructs, prepares and initializes the view model, then shows it through the registered presenter.</summary>
    public class MvxNavigationService : IMvxNavigationService
    {
        public Task Navigate<TViewModel>() where TViewModel : IMvxViewModel
        {
            return Show((IMvxViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel)), () => { });
        }

        public Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
        {
            var viewModel = (TViewModel)Mvx.IoCProvider.IoCConstruct(typeof(TViewModel));
            return Show(viewModel, () => viewModel.Prepare(param));
        }

        public Task<bool> Close(IMvxViewModel viewModel) => Mvx.IoCProvider.Resolve<IMvxViewPresenter>().Close(viewModel);

        private static async Task Show(IMvxViewModel viewModel, Action prepareWithParameter)
        {
            viewModel.Prepare();
            prepareWithParameter();
            await viewModel.Initialize();
            await Mvx.IoCProvider.Resolve<IMvxViewPresenter>().Show(new MvxViewModelInstanceRequest(viewModel));
        }
    }
}
