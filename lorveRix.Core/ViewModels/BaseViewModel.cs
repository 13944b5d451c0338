/*
 * Base for the app's screens, holding the shared services and a common way to report exceptions.
 * An exception left in InitException before the view exists is replayed by ViewCreated, so its
 * alert appears only once there is a view. OnException maps each kind of exception to an alert and
 * its side effects.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;

namespace lorveRix.Core.ViewModels
{
    public class BaseViewModel : MvxNavigationViewModel
    {
        string _title;

        /// <summary>
        /// Read by ViewCreated, which reports it through OnException once and then clears it.
        /// </summary>
        protected Exception InitException;

        public BaseViewModel(IApplicationService applicationService, IErrorService errorService,
            IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider) : base(logProvider, navigationService)
        {
            ApplicationService = applicationService;
            ErrorService = errorService;
            Messenger = messenger;
        }

        public IErrorService ErrorService { get; private set; }

        public IMvxMessenger Messenger { get; private set; }

        protected bool IsViewCreated { get; private set; }

        public IApplicationService ApplicationService { get; private set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        /// <summary>
        /// A new binder is built on each read, keyed by the runtime type's name, so each derived
        /// screen looks up its own text entries.
        /// </summary>
        public IMvxLanguageBinder TextSource => new MvxLanguageBinder(string.Empty, GetType().Name);

        public override void ViewCreated()
        {
            base.ViewCreated();
            IsViewCreated = true;
            if (InitException != null)
            {
                OnException(InitException);
                // Cleared so that a recreated view does not show the same error again.
                InitException = null;
            }
        }

        protected virtual void OnException(Exception exception)
        {
            // API failures switch the app offline and publish a disconnected
            // ConnectivityStateMessage; CourseViewModel closes itself when it receives that
            // message.
            if (exception is ApiException)
            {
                UserDialogs.Instance.Alert(Messages.NetworkIssueMessage, Messages.ErrorTitle, Messages.OkMessage);                
                ApplicationService.IsOfflineMode = true;
                Messenger.Publish(new ConnectivityStateMessage(this, false));
            }
            else if (exception is System.IO.IOException && exception.Message.Contains("Disk full"))
            {
                // Disk-full IO errors are recognised by their message text and are only alerted,
                // not tracked.
                UserDialogs.Instance.Alert(Messages.DiskFullWarningMessage, Messages.ErrorTitle, Messages.OkMessage);
            }
            else
            {
                UserDialogs.Instance.Alert(Messages.UnhandledExceptionMessage, Messages.ErrorTitle, Messages.OkMessage);
                int userId = 0;
                if (ApplicationService.UserCredentials != null)
                {
                    userId = ApplicationService.UserCredentials.UserId;
                }
                // Other exceptions are reported with the user id, or 0 when no credentials are
                // loaded; the returned task is not awaited.
                ErrorService.TrackError(exception, userId);
            }
        }
    }
}
