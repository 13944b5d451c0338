using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using lorveRix.Core.ViewModels;
using lorveRix.Core.ViewModels.Guides;
using MvvmCross;
using Stubs.Android;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace lorveRix.Tests
{
    /// <summary>
    /// Start, sign in, auto sign-in, register and welcome, each reached from the app's start as the user does.
    /// </summary>
    public class SignInJobTests : AppHarness
    {
        [Fact]
        public void StartOpensLoginWithoutAStoredSignIn_AutoSignInWithOne()
        {
            Launch();
            // Waiting for IsConnected makes sure Login has seen the network before the stack is
            // checked; with no stored sign-in, Login is the only screen.
            Screen<LoginViewModel>(l => l.IsConnected);
            Assert.Single(Phone.Presenter.Stack);

            SignIn();
            // With a stored sign-in, a relaunch reaches Home with AutoLoginViewModel left at the
            // bottom of the stack.
            Launch();
            Screen<HomeViewModel>();
            Assert.IsType<AutoLoginViewModel>(Phone.Presenter.Stack[0]);
        }

        [Theory]
        [InlineData("", "", 0, null)]
        [InlineData("student10", "Wrong1234", 0, Messages.InvalidLoginMessage)]
        [InlineData("student10", "Student10", 2, Messages.InvalidDeviceMessage)]
        public void SignInRefusedSaysWhy(string username, string password, int otherDevices, string toast)
        {
            // Two other registered devices make the portal refuse this one with the invalid-device
            // toast, even with the right password.
            for (var i = 0; i < otherDevices; i++) AddDevice("other-" + i);
            Launch();
            var login = Screen<LoginViewModel>(l => l.IsConnected);
            login.Username = username;
            login.Password = password;
            login.LoginCommand.Execute();

            // Empty fields fail without a toast, and each field then holds exactly one error. In
            // every row Login stays on top, no device is added and no session is stored.
            if (toast == null)
            {
                Assert.Equal((Messages.UsernameRequiredRuleMessage, Messages.PasswordRequiredRuleMessage), (login.ErrorsUsername.Values.Single(), login.ErrorsPassword.Values.Single()));
            }
            else
            {
                Line("toast", toast);
                Line("loading-hidden", "");
            }
            Assert.Same(login, Top);
            Assert.Equal(otherDevices, ReadPortal(p => Student.Devices.Count));
            Assert.False(Stored("userInfo1."));
        }

        [Fact]
        public void SignInStoresTheSessionEncryptedAndOpensWelcome()
        {
            SignInToWelcome();

            // The signed-in device's UUID is the only device the portal holds, and the stored
            // session must not contain the password in plain text.
            Assert.Equal(Mvx.IoCProvider.Resolve<ISystemInfoService>().UUID, Student.Devices.Single().UUID);
            Assert.True(new[] { "userInfo.", "userInfo1.", "userInfo2.", "lastTimeConnected.", "semeste." }.All(Stored));
            Assert.DoesNotContain("Student10", File.ReadAllText(Path.Combine(DataDir, "userInfo1.")));
        }

        [Theory]
        [InlineData(true, 0, typeof(LoginViewModel))]
        [InlineData(false, 30, typeof(HomeViewModel))]
        [InlineData(false, 31, typeof(LoginViewModel))]
        [InlineData(false, -1, typeof(LoginViewModel))]
        public void AutoSignInRefusedOnlineOrOfflineByTheLastConnection(bool online, int daysAgo, Type screen)
        {
            // Lesson 402 is downloaded first so each case can check whether the refusal keeps it.
            // Online, the changed password is refused with a toast. Offline at 30 days, Home opens
            // with course 4 and the session is kept. At 31 days Login opens and the lesson is
            // gone. With no date file Login opens but the lesson stays.
            var home = SignIn();
            Download(OpenCourse(home, 4).Lessons.Single(l => l.Id == 402));
            var lastConnection = Path.Combine(DataDir, "lastTimeConnected.");
            if (daysAgo < 0)
            {
                File.Delete(lastConnection);
            }
            else
            {
                // The date is encoded and encrypted with the app's own IDataEncryptor, so the
                // launch can read it like a date it stored itself.
                var date = Helpers.StringToBytes(DateTime.Today.AddDays(-daysAgo).ToString(CultureInfo.InvariantCulture));
                File.WriteAllBytes(lastConnection, Mvx.IoCProvider.Resolve<IDataEncryptor>().Encrypt(date));
            }
            // The portal's password changes, so only an online launch can notice it.
            lock (Portal.State) Student.Password = "Changed123";
            Network(online);

            Launch();
            Until(() => screen.IsInstanceOfType(Top));
            if (online)
            {
                Line("toast", Messages.PasswordHasChangedMessage);
            }
            else
            {
                Assert.Equal(screen == typeof(HomeViewModel), Stored("userInfo1."));
            }
            if (daysAgo == 30)
            {
                Assert.Equal(new[] { 4 }, ((HomeViewModel)Top).Courses.Select(c => c.Id));
            }
            // Only the 31-day case deletes the downloaded lesson; the online case, the 30-day case
            // and the case with no date file all keep it.
            Assert.Equal(daysAgo != 31, Stored("2/lessons/402.mp4"));
        }

        /// <summary>
        /// "STUDENT10" clashing with the existing account shows that the username check ignores
        /// case.
        /// </summary>
        [Theory]
        [InlineData("newpupil1", "new@school.example", "Newpupil2", Messages.RegisteringRepasswordNotMatchMessage)]
        [InlineData("STUDENT10", "new@school.example", "Newpupil1", Messages.RegisteringUsernameExistedMessage)]
        [InlineData("newpupil1", "student10@school.example", "Newpupil1", Messages.RegisteringEmailExistedMessage)]
        [InlineData("newpupil1", "new@school.example", "Newpupil1", null)]
        public void RegisterRefusedSaysWhy_ElseReturnsToLogin(string username, string email, string repeat, string toast)
        {
            Launch();
            Screen<LoginViewModel>(l => l.IsConnected).NewAccountCommand.Execute();
            var register = Screen<RegisterViewModel>();
            register.Username = username;
            register.Email = email;
            register.Password = "Newpupil1";
            register.RePassword = repeat;
            register.Class = "11";
            register.RegisterCommand.Execute();

            // Every refusal keeps Register on top and leaves the portal with its two users.
            // Success returns to Login and stores the new user with password and class 11.
            if (toast != null)
            {
                Line("toast", toast);
                Assert.Same(register, Top);
                Assert.Equal(2, ReadPortal(p => p.Users.Count));
                return;
            }
            Screen<LoginViewModel>();
            Assert.Equal(("Newpupil1", "11"), ReadPortal(p => p.Users.Where(u => u.Username == "newpupil1").Select(u => (u.Password, u.Class)).Single()));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WelcomeSkipOpensHome_ContinueOpensTheGuides(bool @continue)
        {
            // Continue opens the download-lessons page inside a single guides container, while
            // Skip opens Home; either way Welcome leaves the stack.
            var welcome = SignInToWelcome();
            (@continue ? welcome.ContinueCommand : welcome.SkipCommand).Execute();

            if (@continue)
            {
                Screen<DownloadLessonsViewModel>();
                Assert.Single(Phone.Presenter.Stack.OfType<GuidesViewModel>());
            }
            else
            {
                Screen<HomeViewModel>();
            }
            Until(() => !Phone.Presenter.Stack.Contains(welcome));
        }
    }
}
