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
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using Stubs;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the core's real classes: the encrypted session kept on
    /// the device, the sign-in and registration form rules, and the meaning of token replies.
    /// </summary>
    public class CoreTests
    {
        public CoreTests()
        {
            MvxIoCProvider.Initialize();
            Mvx.IoCProvider.RegisterSingleton<IToastService>(new ToastService());
            DeviceScreen.Clear();
        }

        static ApplicationService NewApplicationService(string folder)
        {
            var fileStore = new MvxFileStore(folder);
            var messenger = new MvxMessengerHub();
            return new ApplicationService(fileStore, new DataEncryptor(), messenger, null, null, null,
                new ClientApiService(), new SubscriptionService(null, fileStore, messenger));
        }

        [Fact]
        public async Task StoredSessionIsEncryptedAndReadsBack()
        {
            var folder = Path.Combine(Path.GetTempPath(), "lorveRix-core-" + Guid.NewGuid().ToString("N"));
            var semester = new Semester { DateBegin = new DateTime(2026, 9, 1), DateEnd = new DateTime(2027, 1, 31) };

            var first = NewApplicationService(folder);
            Assert.False(await first.Initialize());
            await first.StoreKey("0123456789abcdef0123456789abcdef");
            await first.StoreUserCredentials(new UserCredentials { Username = "student01", Password = "Secret123", UserId = 7 });
            await first.StoreUser(new UserInfo { FirstName = "Sara", LastName = "Ali" });
            await first.StoreSemester(semester);
            await first.StoreLastTimeConnected();

            Assert.DoesNotContain("Secret123", File.ReadAllText(Path.Combine(folder, "userInfo1.")));
            Assert.DoesNotContain("2026", File.ReadAllText(Path.Combine(folder, "semeste.")));

            // A new start reads everything back with a fresh encryptor, keyed from the stored key.
            var second = NewApplicationService(folder);
            Assert.True(await second.Initialize());
            Assert.Equal(("student01", "Secret123", 7), (second.UserCredentials.Username, second.UserCredentials.Password, second.UserCredentials.UserId));
            Assert.Equal("Sara Ali", second.User.FullName);
            Assert.Equal((semester.DateBegin, semester.DateEnd), (second.CurrentSemester.DateBegin, second.CurrentSemester.DateEnd));
            Assert.True(await second.LoadLastTimeConnected());
            Assert.Equal(DateTime.Today, second.LastTimeConnected);

            await second.Unload();
            Assert.False(await NewApplicationService(folder).Initialize());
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
            var vm = new RegisterViewModel(null, null, null, new MvxMessengerHub(), new MvxNavigationService(), new MvxLogProvider());
            vm.Prepare();
            vm.Username = username;
            vm.Password = password;
            vm.RePassword = rePassword;
            vm.Email = email;
            vm.Class = @class;

            Assert.Equal(expected == null, vm.Validate());
            if (expected != null)
            {
                Assert.Contains(DeviceScreen.Lines, l => l.Contains("toast") && l.Contains(expected));
            }
        }

        [Theory]
        [InlineData("", "", Messages.UsernameRequiredRuleMessage, Messages.PasswordRequiredRuleMessage)]
        [InlineData("  ", "pw", Messages.UsernameRequiredRuleMessage, null)]
        [InlineData("student01", "", null, Messages.PasswordRequiredRuleMessage)]
        [InlineData("student01", "pw", null, null)]
        public void LoginRequiresUsernameAndPassword(string username, string password, string usernameError, string passwordError)
        {
            var vm = new LoginViewModel(null, null, null, null, new MvxMessengerHub(), new MvxNavigationService(), new MvxLogProvider());
            ((IMvxViewModel<bool>)vm).Prepare(false);
            vm.Username = username;
            vm.Password = password;

            Assert.Equal(usernameError == null && passwordError == null, vm.Validate());
            Assert.Equal(usernameError, vm.ErrorsUsername.Values.FirstOrDefault());
            Assert.Equal(passwordError, vm.ErrorsPassword.Values.FirstOrDefault());
        }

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
