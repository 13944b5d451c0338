/*
 * Shows a welcome screen with two choices: skip to the home view or continue to the guides.
 * Initialize sets the ShowWelcomeView preference to false. Both commands navigate inside a
 * Task.Run and close this view only after the new view's navigation has completed.
 */
using lorveRix.Core.ViewModels.Guides;
using lorveRix.Core.Services.Interface;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace lorveRix.Core.ViewModels
{
    public class WelcomeViewModel : BaseViewModel
    {

        public WelcomeViewModel(IApplicationService applicationService, IErrorService errorService, IMvxMessenger messenger, 
            IMvxNavigationService navigationService, IMvxLogProvider logProvider) : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
        }

        public override void Prepare()
        {
            base.Prepare();

            SkipCommand = new MvxCommand(() =>
            {
                // Task.Run returns at once, so the command finishes before navigation starts, and
                // any exception inside stays on that task.
                Task.Run(async () =>
                {
                    await NavigationService
                        .Navigate<HomeViewModel>();

                    await NavigationService
                        .Close(this);
                });
            });

            ContinueCommand = new MvxCommand(() =>
            {
                Task.Run(async () =>
                {
                    // The guides view model receives true as its navigation parameter.
                    await NavigationService
                        .Navigate<GuidesViewModel, bool>(true);

                    await NavigationService
                        .Close(this);
                });
            });
        }

        public override Task Initialize()
        {
            // The preference is written as soon as the view model initializes, before the user
            // chooses either command.
            Preferences.Set("ShowWelcomeView", false);

            return base.Initialize();
        }

        public IMvxCommand SkipCommand
        {
            get;
            private set;
        }

        public IMvxCommand ContinueCommand
        {
            get;
            private set;
        }
    }
}
