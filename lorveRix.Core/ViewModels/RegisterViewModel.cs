/*
 * Drives a sign-up screen. The user fills in username, password, repeated password, email and
 * class, and the register command validates them and sends them to the client API. Prepare builds
 * the commands, the validation rules and a connectivity subscription, so it must run before any
 * Validate method or command is used; ViewDestroy removes that subscription. The per-field
 * Validate methods show the first error of one field as a toast, while Validate checks every field
 * before a request. Register runs inside an MvxNotifyTask, so anything it throws reaches
 * OnException, which hides the loading dialog before the base handling.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MvvmValidation;
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using static lorveRix.Core.Localization.Messages;

namespace lorveRix.Core.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        private IClientApiService _clientApiService;

        private string _username;
        private string _password;
        private string _rePassword;
        private string _email;
        private string _class;

        private ValidationHelper
            _validator;

        private MvxSubscriptionToken
            _disconnectionSubscriptionToken;

        /// <summary>
        /// The first connected message after Prepare is passed over silently; every later connected
        /// message shows the connection toast.
        /// </summary>
        private bool
            _firstTime = true;

        /// <summary>
        /// One color is shared by the validation toasts and the no-connection toasts.
        /// </summary>
        private Color
            _validationErrorColor = Color.OrangeRed;

        public RegisterViewModel(IClientApiService clientApiService, IApplicationService applicationService, 
            IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider) 
            : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _clientApiService = clientApiService;
            Title = RegisterViewTitle;
        }

        /* REGISTER */
        private async Task Register()
        {
            // With no connection the command does nothing here and shows no toast. The
            // connectivity subscription and ViewAppeared are what tell the user.
            if (!ApplicationService.IsConnected) return;

            // Validate has already shown a toast for the first failing field, so returning here
            // needs no further message.
            if (!Validate()) return;

            // The loading dialog stays up until one of the HideLoading calls below runs, or until
            // OnException runs if the API call throws.
            UserDialogs
                .Instance
                .ShowLoading("");

            // RePassword is not sent; it only takes part in validation.
            var res = await _clientApiService
                .Register(new ApiRequestRegister
                {
                    Username = Username,
                    Password = Password,
                    Email = Email,
                    Class = Class,
                });

            // On success the loading dialog is shown again with a fixed text for the 5 second
            // delay, and then the login view opens with false as its parameter.
            if (res.Succeed)
            {
                #region Dialog
                UserDialogs
                .Instance
                .ShowLoading("تم الاشتراك بنجاح");

                // ContinueWith with an async lambda produces a task for that lambda. Awaiting it
                // waits only until the lambda reaches an await that has not completed, so the
                // HideLoading below can run while navigation is still in progress.
                await Task.Delay(5000)
                    .ContinueWith(async (state) =>
                {
                    await NavigationService
                        .Navigate<LoginViewModel, bool>(false);
                });

                UserDialogs
                    .Instance
                    .HideLoading();
                #endregion
            }
            else
            {
                UserDialogs
                    .Instance
                    .HideLoading();

                #region Error
                // Two server codes map to localized messages. Any other code is shown raw with
                // res.Input, so Error "x" and Input "y" give "x : y".
                switch (res.Error)
                {
                    case "user_found":
                        Toast.ShowToast(RegisteringUsernameExistedMessage, Color.Orange);
                        break;
                    case "email_exist":
                        Toast.ShowToast(RegisteringEmailExistedMessage, Color.Orange);
                        break;
                    default:
                        Toast.ShowToast(res.Error + " : " + res.Input, Color.Orange);
                        break;

                }
                #endregion                
            }
        }

        #region Properties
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

        public string RePassword
        {
            get => _rePassword;
            set => SetProperty(ref _rePassword, value);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Class
        {
            get => _class;
            set => SetProperty(ref _class, value);
        }

        private MvxNotifyTask
            _registerNotifyTask;

        public MvxNotifyTask RegisterNotifyTask
        {
            get { return _registerNotifyTask; }
            private set { SetProperty(ref _registerNotifyTask, value); }
        }
        #endregion

        #region Commands
        public IMvxCommand RegisterCommand { get; private set; }
        public IMvxCommand CloseCommand { get; private set; }
        #endregion

        #region Navigation
        public override void Prepare()
        {
            // Each execution replaces RegisterNotifyTask with a new wrapper around Register. An
            // exception from Register goes to OnException instead of escaping the command.
            RegisterCommand = new MvxCommand(() =>
            {
                RegisterNotifyTask = MvxNotifyTask
                    .Create(() => Register(), OnException);
            });

            // Close navigates forward to the login view with false as its parameter rather than
            // closing this view model.
            CloseCommand = new MvxCommand(async () => {

                await NavigationService
                    .Navigate<LoginViewModel, bool>(false);

            });

            #region Validation

            // Rules are grouped by property name, and Validate(name) runs every rule attached to
            // that name.
            _validator = new ValidationHelper();

            _validator.AddRequiredRule(() => Username, UsernameRequiredRuleMessage);
            // Username must be 8 to 12 characters inclusive: a length of 7 fails, 8 and 12 pass,
            // and 13 fails.
            _validator.AddRule(nameof(Username), () => RuleResult.Assert(Username.Length >= 8 && Username.Length <= 12, RegisteringInvalidUsernameLength));

            _validator.AddRequiredRule(() => Password, PasswordRequiredRuleMessage);
            // Three password rules apply together: at least one uppercase letter, at least one
            // lowercase letter, and 8 to 12 characters. For example, "abcdefgH" passes all three,
            // while "abcdefgh" fails only the uppercase rule.
            _validator.AddRule(nameof(Password), () => RuleResult.Assert(Password.Any(char.IsUpper), RegisteringPasswordNeedOneCapitalLetter));
            _validator.AddRule(nameof(Password), () => RuleResult.Assert(Password.Any(char.IsLower), RegisteringPasswordNeedOneLowerLetter));
            _validator.AddRule(nameof(Password), () => RuleResult.Assert(Password.Length >= 8 && Password.Length <= 12, RegisteringInvalidPasswordLength));

            _validator.AddRequiredRule(() => Email, EmailRequiredRuleMessage);

            // The strings are compared with ==, which is ordinal and case-sensitive, so "Abc" and
            // "abc" do not match.
            _validator.AddRule(nameof(RePassword), () => 
                RuleResult.Assert(RePassword == Password, RegisteringRepasswordNotMatchMessage));

            // Email has both the required rule above and this format check, and both report under
            // the Email name.
            _validator.AddRule(nameof(Email), () =>
                RuleResult.Assert(Helpers.IsValidEmail(Email), RegisteringInvalidEmailFormatMessage));

            _validator.AddRequiredRule(() => Class, ClassRequiredRuleMessage);

            #endregion            

            // The token is kept so that ViewDestroy can unsubscribe. A disconnect shows a 30
            // second toast and a reconnect shows a 2 second one.
            _disconnectionSubscriptionToken = Messenger.Subscribe((ConnectivityStateMessage msg) =>
            {
                if (msg.IsConnected)
                {
                    if (_firstTime)
                        _firstTime = false;
                    else
                        Toast.ShowToast(ConnectionMessage, Color.LightBlue, TimeSpan.FromSeconds(2));
                }
                else
                {
                    Toast.ShowToast(NoConnectionMessage, _validationErrorColor, TimeSpan.FromSeconds(30));
                }
            });
        }

        #region Validation
        /// <summary>
        /// Each field-level check shows only ErrorList[0], the first message for that field, at the
        /// top for 5 seconds. A valid field shows nothing.
        /// </summary>
        public void ValidateUsername()
        {
            var res = _validator.Validate(nameof(Username));

            if (!res.IsValid)
            {
                Toast.ShowToastTop(res.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
        }

        public void ValidatePassword()
        {
            var res = _validator.Validate(nameof(Password));

            if (!res.IsValid)
            {
                Toast.ShowToastTop(res.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
        }

        public void ValidateRePassword()
        {
            var res = _validator.Validate(nameof(RePassword));

            if (!res.IsValid)
            {
                Toast.ShowToastTop(res.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
        }

        public void ValidateEmail()
        {
            var res = _validator.Validate(nameof(Email));
            if (!res.IsValid)
            {
                Toast.ShowToastTop(res.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
        }

        public void ValidateClass()
        {
            var res = _validator.Validate(nameof(Class));
            if (!res.IsValid)
            {
                Toast.ShowToastTop(res.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
        }

        /// <summary>
        /// All five fields are validated up front, but only one toast is shown: the first failure
        /// in the order username, email, password, repeated password, class. With a bad email and a
        /// bad class, only the email message appears. The result is true only when every field
        /// passed.
        /// </summary>
        public bool Validate()
        {
            var resUsr = _validator.Validate(nameof(Username));
            var resPsw = _validator.Validate(nameof(Password));
            var resRePsw = _validator.Validate(nameof(RePassword));
            var resEml = _validator.Validate(nameof(Email));
            var resClss = _validator.Validate(nameof(Class));

            if (!resUsr.IsValid)
            {
                Toast.ShowToastTop(resUsr.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
            else if (!resEml.IsValid)
            {
                Toast.ShowToastTop(resEml.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
            else if (!resPsw.IsValid)
            {
                Toast.ShowToastTop(resPsw.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
            else if (!resRePsw.IsValid)
            {
                Toast.ShowToastTop(resRePsw.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }
            else if (!resClss.IsValid)
            {
                Toast.ShowToastTop(resClss.ErrorList[0], _validationErrorColor, TimeSpan.FromSeconds(5));
            }

            return resUsr.IsValid && resPsw.IsValid && resRePsw.IsValid && resEml.IsValid && resClss.IsValid;
        }
        #endregion

        #endregion      
             
        /// <summary>
        /// This hides any loading dialog that Register left open before the base class handles the
        /// error.
        /// </summary>
        protected override void OnException(Exception exception)
        {
            UserDialogs
                .Instance
                .HideLoading();

            base.OnException(exception);
        }

        /// <summary>
        /// These checks run each time the view appears. The short no-connection toast and the 30
        /// second disk warning can both show.
        /// </summary>
        public override void ViewAppeared()
        {
            base.ViewAppeared();

            if (!ApplicationService.IsConnected)
                Toast.ShowToast(NoConnectionMessage, _validationErrorColor, TimeSpan.FromSeconds(2));

            if (ApplicationService.DiskFullWarning)
                Toast.ShowToast(DiskFullWarningMessage, _validationErrorColor, TimeSpan.FromSeconds(30));
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            // This pairs with the subscription made in Prepare.
            Messenger.Unsubscribe<ConnectivityStateMessage>(_disconnectionSubscriptionToken);
        }
    }
}
