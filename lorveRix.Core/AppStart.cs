/*
 * Decides the first screen at launch and installs process-wide handlers that report exceptions
 * that would otherwise be lost. The constructor hooks the AppDomain and TaskScheduler events. Both
 * handlers and the startup catch send the exception to IErrorService with the logged-in user's id,
 * or 0 when no credentials are loaded. NavigateToFirstViewModel starts crash reporting and keeps
 * the screen on. It then asks IApplicationService.Initialize whether stored state allows automatic
 * login: true goes to AutoLoginViewModel, and false goes to LoginViewModel with false.
 */
using lorveRix.Core.ClientApi;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using lorveRix.Core.ViewModels;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using AppCenter = Microsoft.AppCenter.AppCenter;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;

namespace lorveRix.Core
{
    public class AppStart : MvxAppStart
    {
        IApplicationService _applicationService;
        IClientApiService _clientApiService;
        ISystemInfoService _systemInfoService;
        IErrorService _errorService;

        public AppStart(IMvxApplication application,
            IMvxNavigationService navigationService,
            IApplicationService applicationService,
            IClientApiService clientApiService,
            ISystemInfoService systemInfoService,
            IErrorService errorService) : base(application, navigationService)
        {
            _applicationService = applicationService;
            _clientApiService = clientApiService;
            _systemInfoService = systemInfoService;
            _errorService = errorService;

            // These are static events, so the handlers keep this instance and its services
            // reachable while they stay subscribed.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            int userId = 0;
            if (_applicationService.UserCredentials != null)
            {
                userId = _applicationService.UserCredentials.UserId;
            }
            _errorService.TrackError(e.Exception, userId);
            // SetObserved marks the task fault as handled once it has been passed to the error
            // service.
            e.SetObserved();
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed object and need not be an Exception; anything else is not
            // reported.
            var err = e.ExceptionObject as Exception;
            if (err != null)
            {
                int userId = 0;
                if (_applicationService.UserCredentials != null)
                {
                    userId = _applicationService.UserCredentials.UserId;
                }
                _errorService.TrackError(err, userId);
            }
        }

        protected override async Task NavigateToFirstViewModel(object hint = null)
        {
            // Starts App Center with the Crashes service; the string carries one section per
            // platform.
            AppCenter.Start("android={android-app-secret};" +
                            "ios={ios-app-secret};",
                           typeof(Crashes));
            try
            {
                // KeepScreenOn is set on the UI thread, and the dispatch is awaited before startup
                // continues.
                await Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>().ExecuteOnMainThreadAsync(() => {
                    DeviceDisplay.KeepScreenOn = true;
                }, true);

                // A true result means stored credentials can be tried silently instead of showing
                // the login form.
                if (await _applicationService.Initialize())
                {
                    await NavigationService.Navigate<AutoLoginViewModel>();
                }
                else
                {
                    // Passes false, the same value AutoLoginViewModel uses after clearing state; a
                    // rejected auto-login passes true instead.
                    await NavigationService.Navigate<LoginViewModel, bool>(false);
                }
            }
            catch (Exception ex)
            {
                int userId = 0;
                if (_applicationService.UserCredentials != null)
                {
                    userId = _applicationService.UserCredentials.UserId;
                }
                await _errorService.TrackError(ex, userId);
                // After tracking, the exception is rethrown so startup still fails.
                throw ex;
            }
        }
    }
}
