/*
 * Checks the registration form's validation and the mapping of portal token replies to login
 * states directly on the core classes, with no app start or portal. Each case gets a fresh
 * MvvmCross IoC with a toast service registered and an empty screen log, so toasts raised by
 * Validate can be found in DeviceScreen.Lines.
 */
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using lorveRix.Core.ViewModels;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Stubs;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// The rules the jobs rest on, case by case through the core's real classes: the registration
    /// form's rules and the meaning of token replies.
    /// </summary>
    public class CoreTests
    {
        public CoreTests()
        {
            // xUnit builds a new instance for each case, so the IoC and the screen log are reset
            // before every case. Without the clear, a toast left by an earlier case could satisfy
            // the check.
            MvxIoCProvider.Initialize();
            Mvx.IoCProvider.RegisterSingleton<IToastService>(new ToastService());
            DeviceScreen.Clear();
        }

        [Theory]
        [InlineData("", "Abcdefgh", "Abcdefgh", "a@b.co", "1", Messages.UsernameRequiredRuleMessage)]
        [InlineData("abcdefg", "Abcdefgh", "Abcdefgh", "a@b.co", "1", Messages.RegisteringInvalidUsernameLength)]
        [InlineData("abcdefghijklm", "Abcdefgh", "Abcdefgh", "a@b.co", "1", Messages.RegisteringInvalidUsernameLength)]
        [InlineData("abcdefgh", "Abcdefgh", "Abcdefgh", "", "1", Messages.EmailRequiredRuleMessage)]
        [InlineData("abcdefgh", "Abcdefgh", "Abcdefgh", "a@b", "1", Messages.RegisteringInvalidEmailFormatMessage)]
        [InlineData("abcdefgh", "", "", "a@b.co", "1", Messages.PasswordRequiredRuleMessage)]
        [InlineData("abcdefgh", "abcdefgh", "abcdefgh", "a@b.co", "1", Messages.RegisteringPasswordNeedOneCapitalLetter)]
        [InlineData("abcdefgh", "ABCDEFGH", "ABCDEFGH", "a@b.co", "1", Messages.RegisteringPasswordNeedOneLowerLetter)]
        [InlineData("abcdefgh", "Abcdefg", "Abcdefg", "a@b.co", "1", Messages.RegisteringInvalidPasswordLength)]
        [InlineData("abcdefgh", "Abcdefghijklm", "Abcdefghijklm", "a@b.co", "1", Messages.RegisteringInvalidPasswordLength)]
        [InlineData("abcdefgh", "Abcdefgh", "Abcdefgx", "a@b.co", "1", Messages.RegisteringRepasswordNotMatchMessage)]
        [InlineData("abcdefgh", "Abcdefgh", "Abcdefgh", "a@b.co", "", Messages.ClassRequiredRuleMessage)]
        [InlineData("abcdefghijkl", "Abcdefghijkl", "Abcdefghijkl", "a.b@c.co", "1", null)]
        public void RegisterRulesToastTheFirstBrokenRule(string username, string password, string rePassword, string email, string @class, string expected)
        {
            // The form is filled after Prepare, so the values set here are the ones Validate
            // reads.
            var vm = new RegisterViewModel(null, null, null, new MvxMessengerHub(), new MvxNavigationService(), new MvxLogProvider());
            vm.Prepare();
            vm.Username = username;
            vm.Password = password;
            vm.RePassword = rePassword;
            vm.Email = email;
            vm.Class = @class;

            // Validate must return true only for the row with no expected message, and each
            // failing row must also leave a toast containing that row's message.
            Assert.Equal(expected == null, vm.Validate());
            if (expected != null)
            {
                Assert.Contains(DeviceScreen.Lines, l => l.Contains("toast") && l.Contains(expected));
            }
        }

        /// <summary>
        /// A token means OK and the known error codes map to their own states. An unknown code maps
        /// to Error, the only state that carries an exception.
        /// </summary>
        [Theory]
        [InlineData("0123456789abcdef", null, LoginState.OK)]
        [InlineData(null, "invalidlogin", LoginState.InvalidLoginPassword)]
        [InlineData(null, "invaliddevice", LoginState.InvalidDevice)]
        [InlineData(null, "servicenotavailable", LoginState.Error)]
        public void TokenRepliesMapToLoginStates(string token, string errorcode, LoginState expected)
        {
            var result = Helpers.TreatLoginResult(new ApiResponseToken { token = token, errorcode = errorcode, error = "refused" });

            Assert.Equal(expected, result.LoginState);
            Assert.Equal(expected == LoginState.Error, result.TheException != null);
        }
    }
}
