/*
 * Runs a login screen. It checks that a username and password were entered, then sends them with
 * device details to the client API. On success it fetches the user's profile and current semester,
 * stores the token, credentials, user, last-connected time and semester through the application
 * service, and navigates on. Prepare must run before the view is used, because it creates the
 * commands, the validator and the connectivity subscription; ViewDestroy removes that
 * subscription. Rejected logins show orange toasts, and failures go through OnException, which
 * also hides the loading indicator.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmValidation;
using Xamarin.Essentials;

namespace lorveRix.Core.ViewModels
{
    /// <summary>
    /// The bool navigation parameter says whether the user arrives here right after changing their
    /// password.
    /// </summary>
    public class LoginViewModel : BaseViewModel, IMvxViewModel<bool>
    {
        bool _passwordChanged;
        /// <summary>
        /// Lets the first "connected" message pass silently, so no reconnection toast appears for
        /// the initial connectivity report.
        /// </summary>
        bool _firstTime = true;

        string _username;
        string _password;

        ObservableDictionary<string, string> _errorsUsername;
        ObservableDictionary<string, string> _errorsPassword;

        ValidationHelper _validator;

        #region services
        readonly ISystemInfoService _systemInfoService;
        readonly IClientApiService _clientApiService;
        #endregion

        MvxSubscriptionToken _disconnectionSubscriptionToken;

        MvxNotifyTask _loginNotifyTask;
        MvxNotifyTask _newAccountTask;

        #region constuctors
        public LoginViewModel(ISystemInfoService systemInfoService, IClientApiService clientApiService, IApplicationService applicationService, IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider)
            : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _systemInfoService = systemInfoService;
            _clientApiService = clientApiService;
        }
        #endregion

        #region methods
        /// <summary>
        /// Only the connectivity and validation checks run on the caller's thread. The API work is
        /// started with Task.Run and not awaited, so the command returns at once. Errors inside
        /// that task are caught by the inner catch. The outer catch only covers failures before the
        /// task starts.
        /// </summary>
        void Login()
        {
            try
            {
                if (!IsConnected)
                    return;

                // Validate refreshes both error dictionaries, so the view can show username and
                // password errors together.
                if (!Validate())
                    return;

                UserDialogs.Instance.ShowLoading();

                Task.Run(async () =>
                {
                    try
                    {
                        var result = await _clientApiService.Login(new ApiRequestToken()
                        {
                            appid = _systemInfoService.AppID,
                            model = _systemInfoService.Model,
                            name = _systemInfoService.Name,
                            platform = _systemInfoService.Platform,
                            uuid = _systemInfoService.UUID,
                            version = _systemInfoService.Version,
                            username = Username,
                            password = Password
                        });

                        var loginResult = Helpers.TreatLoginResult(result);

                        if (loginResult.LoginState == LoginState.OK)
                        {
                            // The new token is used for the profile request before it is saved as
                            // ApplicationService.Token.
                            var userInfo = await _clientApiService.GetUserInfo(result.token);

                            ApplicationService.Token = result.token;

                            await ApplicationService.StoreKey(result.token);
                            await ApplicationService.StoreUserCredentials(new UserCredentials()
                            {
                                Username = Username,
                                Password = Password,
                                UserId = userInfo.userid
                            });
                            await ApplicationService.StoreUser(new UserInfo()
                            {
                                FirstName = userInfo.firstname,
                                LastName = userInfo.lastname,
                                PhotoProfileUrl = userInfo.userpictureurl
                            });
                            await ApplicationService.StoreLastTimeConnected();
                            // The semester request also uses the token returned by this login.
                            var semester = await _clientApiService.GetCurrentSemesterDates(result.token);
                            await ApplicationService.StoreSemester(new Semester { DateBegin = semester.DateBegin, DateEnd = semester.DateEnd });

                            // Preferences.Get returns true when the key is absent, so a device
                            // with no stored value goes to the welcome view.
                            if (Preferences.Get("ShowWelcomeView", true))
                                await NavigationService.Navigate<WelcomeViewModel>();
                            else
                                await NavigationService.Navigate<HomeViewModel>();
                        }
                        else if (loginResult.LoginState == LoginState.InvalidLoginPassword)
                            Toast.ShowToast(Messages.InvalidLoginMessage, Color.Orange);
                        else if (loginResult.LoginState == LoginState.InvalidDevice)
                            Toast.ShowToast(Messages.InvalidDeviceMessage, Color.Orange);
                        else if (loginResult.LoginState == LoginState.Error)
                            throw loginResult.TheException;

                        // Reached after navigation or after one of the two toasts. The Error
                        // branch throws before this line, but its exception reaches OnException,
                        // which hides the indicator instead.
                        UserDialogs.Instance.HideLoading();
                    }
                    catch (Exception ex)
                    {
                        OnException(ex);
                    }
                });
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                OnException(e);
            }
        }

        /// <summary>
        /// Does nothing while offline. The command wraps it in an MvxNotifyTask, so its exceptions
        /// go to OnException.
        /// </summary>
        async Task NewAccount()
        {
            if (!IsConnected)
                return;

            await NavigationService.Navigate<RegisterViewModel>();
        }
        #endregion

        #region observable properties
        public string Username
        {
            get => _username;
            set => SetProperty(ref _username, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public ObservableDictionary<string, string> ErrorsUsername
        {
            get => _errorsUsername;
            set => SetProperty(ref _errorsUsername, value);
        }

        public ObservableDictionary<string, string> ErrorsPassword
        {
            get => _errorsPassword;
            set => SetProperty(ref _errorsPassword, value);
        }

        /// <summary>
        /// Reads the application service on every access and raises no change notification of its
        /// own.
        /// </summary>
        public bool IsConnected
        {
            get => ApplicationService.IsConnected;
        }
        #endregion

        #region properties
        public MvxNotifyTask LoginNotifyTask
        {
            get => _loginNotifyTask;
            private set => SetProperty(ref _loginNotifyTask, value);
        }

        public IMvxCommand LoginCommand { get; private set; }

        public MvxNotifyTask NewAccountTask
        {
            get => _newAccountTask;
            private set => SetProperty(ref _newAccountTask, value);
        }

        public IMvxCommand NewAccountCommand { get; private set; }
        #endregion

        #region prepare
        /// <summary>
        /// Creates the commands, the validator and the messenger subscription, so none of them
        /// exist until navigation passes the parameter.
        /// </summary>
        public void Prepare(bool parameter)
        {
            _passwordChanged = parameter;

            LoginCommand = new MvxCommand(Login);
            // Each tap replaces NewAccountTask, so a view bound to it follows only the latest run.
            NewAccountCommand = new MvxCommand(() => NewAccountTask = MvxNotifyTask.Create(() => NewAccount(), OnException));

            _validator = new ValidationHelper();
            // Required rules fail for an empty username or password, and the given message becomes
            // the error text.
            _validator.AddRequiredRule(() => Username, Messages.UsernameRequiredRuleMessage);
            _validator.AddRequiredRule(() => Password, Messages.PasswordRequiredRuleMessage);

            // The token is kept in a field so ViewDestroy can pass it back to Unsubscribe.
            _disconnectionSubscriptionToken = Messenger.Subscribe<ConnectivityStateMessage>((msg) =>
            {
                if (msg.IsConnected)
                {
                    if (_firstTime)
                    {
                        _firstTime = false;
                        return;
                    }

                    // After the first connected message, a reconnect shows a 2-second toast. A
                    // disconnect shows a 30-second red toast, whether or not it is the first
                    // message.
                    Toast.ShowToast(Messages.ConnectionMessage, Color.LightBlue, TimeSpan.FromSeconds(2));
                }
                else
                    Toast.ShowToast(Messages.NoConnectionMessage, Color.Red, TimeSpan.FromSeconds(30));
            });
        }
        #endregion

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // One-shot flag: it is cleared so later appearances run the normal checks. This
            // appearance shows only the password-changed toast and skips the disk and connectivity
            // checks.
            if (_passwordChanged)
            {
                _passwordChanged = false;
                Toast.ShowToast(Messages.PasswordHasChangedMessage, TimeSpan.FromSeconds(15));
                return;
            }

            // Runs in the background without being awaited. The disk check finishes before
            // connectivity is checked, and each condition shows its own toast.
            Task.Run(async () =>
            {
                var diskFullWarning = await ApplicationService.CheckDiskFullWarning();
                var connected = await ApplicationService.CheckConnectivity();

                if (!connected)
                    Toast.ShowToast(Messages.NoConnectionMessage, Color.Red, TimeSpan.FromSeconds(2));

                if (diskFullWarning)
                    Toast.ShowToast(Messages.DiskFullWarningMessage, Color.Red, TimeSpan.FromSeconds(30));
            });
        }

        public bool ValidateUsername()
        {
            // Validates only the rules attached to Username. Replacing ErrorsUsername with a new
            // dictionary raises a property change, so bound error labels refresh.
            var result = _validator.Validate(nameof(Username));

            ErrorsUsername = result.AsObservableDictionary();

            return result.IsValid;
        }

        public bool ValidatePassword()
        {
            // Same as ValidateUsername, but for the Password rules and ErrorsPassword.
            var result = _validator.Validate(nameof(Password));

            ErrorsPassword = result.AsObservableDictionary();

            return result.IsValid;
        }

        public bool Validate()
        {
            // Both results are computed before combining them, so a bad username cannot skip the
            // password check, as a short-circuiting && would.
            bool validUsername = ValidateUsername();
            bool validPassword = ValidatePassword();

            return validUsername && validPassword;
        }

        /// <summary>
        /// Hides the loading indicator before the base handling, so any failure in the login task
        /// also dismisses it.
        /// </summary>
        protected override void OnException(Exception exception)
        {
            UserDialogs.Instance.HideLoading();
            base.OnException(exception);
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            // Without this, the connectivity handler would keep showing toasts after the view is
            // destroyed.
            Messenger.Unsubscribe<ConnectivityStateMessage>(_disconnectionSubscriptionToken);
        }
    }
}
