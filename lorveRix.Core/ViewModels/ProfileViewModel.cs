/*
 * Shows the signed-in user's name and id on the profile screen and offers two commands: logging
 * out, which clears session data and returns to the login screen, and an alert listing the stored
 * account credentials. The name and id are copied once in the constructor, so later changes to the
 * stored user do not refresh them. Logout runs as an MvxNotifyTask whose faults are routed to
 * OnException.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace lorveRix.Core.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        #region services
        readonly IClientApiService _clientApiService;
        #endregion

        #region constructors
        /// <summary>
        /// Reads the user and credentials at construction time, so both must already be stored;
        /// this holds after a successful login.
        /// </summary>
        public ProfileViewModel(IApplicationService applicationService, IClientApiService clientApiService, IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider)
            : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _clientApiService = clientApiService;

            // Each run replaces LogoutTask with a fresh notify task, so bindings observe the
            // latest logout attempt and its errors.
            LogoutCommand = new MvxCommand(() => LogoutTask = MvxNotifyTask.Create(() => Logout(), OnException));
            ShowInfoCommand = new MvxCommand(ShowInfo);

            Title = Messages.ProfileViewTitle;
            FullName = ApplicationService.User.FullName;
            // The id is converted with ToString to fit the string property used by the view.
            UserId = ApplicationService.UserCredentials.UserId.ToString();
        }
        #endregion

        #region observable properties
        string _fullName;
        public string FullName
        {
            get => _fullName;
            // SetProperty raises a change notification only when the new value differs from the
            // stored one.
            set => SetProperty(ref _fullName, value);
        }

        string _userId;
        public string UserId
        {
            get => _userId;
            set => SetProperty(ref _userId, value);
        }
        #endregion

        #region properties
        MvxNotifyTask _logoutTask;
        public MvxNotifyTask LogoutTask
        {
            get => _logoutTask;
            // The private setter means only LogoutCommand can swap in a new task.
            private set => SetProperty(ref _logoutTask, value);
        }

        public IMvxCommand LogoutCommand { get; private set; }

        public IMvxCommand ShowInfoCommand { get; private set; }
        #endregion

        #region methods
        /// <summary>
        /// Order matters: session data is unloaded before leaving, then the login screen opens with
        /// false, so no password-changed toast appears.
        /// </summary>
        async Task Logout()
        {
            await ApplicationService.Unload();
            await NavigationService.Close(this);
            await NavigationService.Navigate<LoginViewModel, bool>(false);
        }

        /// <summary>
        /// Shows the stored username and password in clear text inside an alert.
        /// </summary>
        void ShowInfo()
        {
            // The two labels are literal strings here, while the alert's title and button come
            // from Messages.
            var message = "إسم المستخدم : " + ApplicationService.UserCredentials.Username + Environment.NewLine +
                "كلمة المرور : " + ApplicationService.UserCredentials.Password;

            // The alert is not awaited; ShowInfo returns as soon as it is displayed.
            UserDialogs.Instance.Alert(message, Messages.AccountInformationText, Messages.OkMessage);
        }
        #endregion

        /// <summary>
        /// The override only forwards to the base handler and adds no behaviour of its own.
        /// </summary>
        protected override void OnException(Exception exception) => base.OnException(exception);
    }
}
