/*
 * Hosts the guide pages. Prepare stores whether leaving should open Home and builds the two
 * commands. Each command starts navigation to a guide page inside an MvxNotifyTask, which routes
 * failures to OnException and exposes the task for binding. When the view is created it runs the
 * download-lessons command, so that page shows first. When the view is destroyed while finishing
 * and the flag is set, Home is opened.
 */
using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace lorveRix.Core.ViewModels.Guides
{
    /// <summary>
    /// The guide screen: shows one guide page at a time in its content area, the download guide
    /// first. When opened with true, leaving it opens Home.
    /// </summary>
    public class GuidesViewModel : BaseViewModel, IMvxViewModel<bool>
    {
        /// <summary>
        /// Set only by Prepare; when it is false, leaving the screen opens nothing.
        /// </summary>
        bool _openHomeOnLeave;

        private MvxNotifyTask _showDownloadLessonsTask;
        private MvxNotifyTask _showDevicesManagementTask;

        public GuidesViewModel(IApplicationService applicationService, IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider)
            : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            Title = Messages.GuidesViewTitle;
        }

        public void Prepare(bool parameter)
        {
            _openHomeOnLeave = parameter;

            // The commands are created here rather than in the constructor, so ViewCreated relies
            // on Prepare having run first; otherwise the command would still be null.
            ShowDownloadLessonsCommand = new MvxCommand(() =>
            {
                ShowDownloadLessonsTask = MvxNotifyTask.Create(() => NavigationService.Navigate<DownloadLessonsViewModel>(), OnException);
            });
            ShowDevicesManagementCommand = new MvxCommand(() =>
            {
                ShowDevicesManagementTask = MvxNotifyTask.Create(() => NavigationService.Navigate<DevicesManagementViewModel>(), OnException);
            });
        }

        public override void ViewCreated()
        {
            base.ViewCreated();
            ShowDownloadLessonsCommand.Execute();
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            // A destroy with viewFinishing false opens nothing; only a finishing destroy with the
            // flag set moves on to Home.
            if (_openHomeOnLeave && viewFinishing)
            {
                NavigationService.Navigate<HomeViewModel>();
            }
        }

        #region Properties
        public MvxNotifyTask ShowDownloadLessonsTask
        {
            get => _showDownloadLessonsTask;
            private set => SetProperty(ref _showDownloadLessonsTask, value);
        }

        public IMvxCommand ShowDownloadLessonsCommand { get; private set; }

        public MvxNotifyTask ShowDevicesManagementTask
        {
            get => _showDevicesManagementTask;
            private set => SetProperty(ref _showDevicesManagementTask, value);
        }

        public IMvxCommand ShowDevicesManagementCommand { get; private set; }
        #endregion
    }
}
