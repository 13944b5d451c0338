/*
 * Backs an about screen: the constructor reads the version once and builds five commands, each of
 * which wraps a browser or share call in a new MvxNotifyTask and stores it in its own bindable
 * task property. The calls run through Xamarin.Essentials, and any exception they raise reaches
 * OnException, which passes it to the base handler for alerts, offline mode or error reporting. No
 * command depends on another, so they can be tapped in any order.
 */
using Acr.UserDialogs;
using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace lorveRix.Core.ViewModels
{
    /// <summary>
    /// Shows the app version and opens social pages or the share sheet, each through its own notify
    /// task.
    /// </summary>
    public class AboutViewModel : BaseViewModel
    {
        /// <summary>
        /// Read only in the constructor, to fill Version; no other member uses it.
        /// </summary>
        ISystemInfoService _systemInfoService;

        public AboutViewModel(ISystemInfoService systemInfoService,
            IErrorService errorService,
            IMvxMessenger messenger,
            IApplicationService applicationService,
            IMvxNavigationService navigationService,
            IMvxLogProvider logProvider) : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _systemInfoService = systemInfoService;

            // Goes through the base Title setter, so a bound header is notified.
            Title = Messages.AboutViewTitle;

            // set properties
            Version = _systemInfoService.AppVersion;
            // Each tap replaces the task property, so bindings only see the latest attempt;
            // failures go to OnException.
            OpenTwitterCommand = new MvxCommand(() => { OpenTwitterTask = MvxNotifyTask.Create(() => OpenBrowser(Messages.TwitterUrl), OnException); });
            OpenInstagramCommand = new MvxCommand(() => { OpenInstagramTask = MvxNotifyTask.Create(() => OpenBrowser(Messages.InstagramUrl), OnException); });
            OpenFacebookCommand = new MvxCommand(() => { OpenFacebookTask = MvxNotifyTask.Create(() => OpenBrowser(Messages.FacebookUrl), OnException); });
            OpenYoutubeCommand = new MvxCommand(() => { OpenYoutubeTask = MvxNotifyTask.Create(() => OpenBrowser(Messages.YoutubeUrl), OnException); });
            // Unlike the other four, sharing takes no argument; the link is fixed inside Share.
            ShareCommand = new MvxCommand(() => { ShareTask = MvxNotifyTask.Create(() => Share(), OnException); });
        }

        /// <summary>
        /// Exceptions from OpenAsync are not caught here; they fault the notify task, which hands
        /// them to OnException.
        /// </summary>
        async Task OpenBrowser(string url)
        {
            // SystemPreferred lets the platform choose an in-app browser view where one is
            // available.
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        async Task Share()
        {
            // The request carries only a Uri, so the share sheet offers the link with no title or
            // text.
            await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
            {
                Uri = "https://www.learning-portal.example/mod/page/view.php?id=2225"
            });
        }

        /// <summary>
        /// A plain auto-property with no change notification: bindings see only the value set in
        /// the constructor, and later assignments would not refresh them.
        /// </summary>
        public string Version { get; set; }

        MvxNotifyTask _openTwitterTask;
        public MvxNotifyTask OpenTwitterTask
        {
            get => _openTwitterTask;
            // SetProperty raises PropertyChanged only when a different task instance is assigned;
            // the other four task properties work the same way.
            private set => SetProperty(ref _openTwitterTask, value);
        }

        /// <summary>
        /// Assigned once in the constructor; the private setter keeps views from swapping it.
        /// </summary>
        public IMvxCommand OpenTwitterCommand { get; private set; }

        MvxNotifyTask _openInstagramTask;
        public MvxNotifyTask OpenInstagramTask
        {
            get => _openInstagramTask;
            private set => SetProperty(ref _openInstagramTask, value);
        }

        public IMvxCommand OpenInstagramCommand { get; private set; }

        MvxNotifyTask _openFacebookTask;
        public MvxNotifyTask OpenFacebookTask
        {
            get => _openFacebookTask;
            private set => SetProperty(ref _openFacebookTask, value);
        }

        public IMvxCommand OpenFacebookCommand { get; private set; }

        MvxNotifyTask _openYoutubeTask;
        public MvxNotifyTask OpenYoutubeTask
        {
            get => _openYoutubeTask;
            private set => SetProperty(ref _openYoutubeTask, value);
        }

        public IMvxCommand OpenYoutubeCommand { get; private set; }

        MvxNotifyTask _shareTask;
        public MvxNotifyTask ShareTask
        {
            get => _shareTask;
            private set => SetProperty(ref _shareTask, value);
        }

        public IMvxCommand ShareCommand { get; private set; }

        /// <summary>
        /// Kept as an override point; it currently adds nothing to the base handling.
        /// </summary>
        protected override void OnException(Exception exception)
        {
            base.OnException(exception);
        }
    }
}
