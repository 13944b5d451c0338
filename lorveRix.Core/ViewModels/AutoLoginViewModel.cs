/*
 * Runs the silent sign-in that follows launch and chooses between the login, welcome and home
 * screens. Once the view appears, the work moves to a background task. With connectivity, it logs
 * in against the API using device details and the saved credentials, then stores the token, the
 * last-connection time and the semester dates before going home. Without connectivity, it falls
 * back on the stored last-connection time and allows offline entry for up to 30 days. Any
 * exception switches the application service to offline mode, shows an alert and lands on
 * HomeViewModel.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Dynamic;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace lorveRix.Core.ViewModels
{
    public class AutoLoginViewModel : BaseViewModel
    {
        IClientApiService _clientApiService;
        ISystemInfoService _systemInfoService;

        public AutoLoginViewModel(IClientApiService clientApiService,
            ISystemInfoService systemInfoService,
            IApplicationService applicationService,
            IErrorService errorService,
            IMvxMessenger messenger,
            IMvxNavigationService navigationService,
            IMvxLogProvider logProvider) : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _clientApiService = clientApiService;
            _systemInfoService = systemInfoService;
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Task.Run keeps the network calls off the UI thread, and ViewAppeared returns before
            // any of them finishes; exceptions are caught inside because nothing observes this
            // task.
            Task.Run(async () =>
            {
                try
                {
                    await ApplicationService.CheckDiskFullWarning();
                    if (await ApplicationService.CheckConnectivity() == true)
                    {
                        // AppStart only reaches this screen after ApplicationService.Initialize
                        // returned true; UserCredentials is read here without a null check.
                        var token = await _clientApiService.Login(new ApiRequestToken()
                        {
                            appid = _systemInfoService.AppID,
                            model = _systemInfoService.Model,
                            name = _systemInfoService.Name,
                            platform = _systemInfoService.Platform,
                            uuid = _systemInfoService.UUID,
                            version = _systemInfoService.Version,
                            username = ApplicationService.UserCredentials.Username,
                            password = ApplicationService.UserCredentials.Password
                        });
                        // TreatLoginResult turns the raw token response into a LoginState.
                        var loginResult = Helpers.TreatLoginResult(token);
                        // Any state other than OK sends the user to the login screen with
                        // true.
                        if (loginResult.LoginState != LoginState.OK)
                        {
                            await NavigationService.Navigate<LoginViewModel, bool>(true);
                        }
                        else
                        {
                            // The token is stored before anything else, because later calls, such
                            // as CourseViewModel's lesson query, read it from ApplicationService.
                            ApplicationService.Token = token.token;
                            await ApplicationService.StoreLastTimeConnected();
                            // The semester dates are fetched with the fresh token and copied into
                            // a Semester model before being stored.
                            var semester = await _clientApiService.GetCurrentSemesterDates(token.token);
                            await ApplicationService.StoreSemester(new Semester { DateBegin = semester.DateBegin, DateEnd = semester.DateEnd });
                            await GoHome();
                        }
                    }
                    else if (await ApplicationService.LoadLastTimeConnected())
                    {
                        // check if last connexion older then one month
                        if ((DateTime.Today - ApplicationService.LastTimeConnected).Days > 30)
                        {
                            // TimeSpan.Days truncates. A last connection at noon 31 calendar days
                            // ago gives 30.5 days, so Days is 30 and the user still goes home. At
                            // 31 full days, stored lessons and loaded state are cleared and the
                            // user must sign in again.
                            await ApplicationService.ClearAllStoredLessons();
                            await ApplicationService.Unload();
                            await NavigationService.Navigate<LoginViewModel, bool>(false);
                        }
                        else
                        {
                            await GoHome();
                        }
                    }
                    else
                    {
                        // Offline with no stored last-connection time, nothing allows offline
                        // entry, so state is unloaded and the plain login screen is shown.
                        await ApplicationService.Unload();
                        await NavigationService.Navigate<LoginViewModel, bool>(false);
                    }
                }
                catch (Exception ex)
                {
                    // Set in both branches, so the home screen starts in offline mode after any
                    // failure, including a failed login call.
                    ApplicationService.IsOfflineMode = true;
                    // API errors are treated as network trouble and are not tracked; any other
                    // exception is reported with the user id, or 0 when no credentials are loaded.
                    if (ex is ApiException)
                    {
                        UserDialogs.Instance.Alert(Messages.NetworkIssueMessage, Messages.ErrorTitle, Messages.OkMessage);
                        await NavigationService.Navigate<HomeViewModel>();
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(Messages.UnhandledExceptionMessage, Messages.ErrorTitle, Messages.OkMessage);
                        int userId = 0;
                        if (ApplicationService.UserCredentials != null)
                        {
                            userId = ApplicationService.UserCredentials.UserId;
                        }
                        await ErrorService.TrackError(ex, userId);
                        await NavigationService.Navigate<HomeViewModel>();
                    }
                }
            });
        }

        async Task GoHome()
        {
            // The ShowWelcomeView preference defaults to true, so the welcome screen shows until
            // something stores false.
            if (Preferences.Get("ShowWelcomeView", true))
            {
                await NavigationService.Navigate<WelcomeViewModel>();
            }
            else
            {
                await NavigationService.Navigate<HomeViewModel>();
            }
        }
    }
}
