/*
 * Opens the profile, settings, about, guide and subscription screens from the side menu, one
 * public method per destination, each starting navigation and sending any exception caught at the
 * call to OnException. None of the methods await or return the navigation task, so callers get no
 * signal of completion or failure.
 */
using System;
using lorveRix.Core.Localization;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.ViewModels.Guides;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace lorveRix.Core.ViewModels
{
    /// <summary>
    /// Menu navigation; each call is fire-and-forget, so the catch only sees exceptions thrown
    /// synchronously when navigation starts.
    /// </summary>
    public class MenuViewModel : BaseViewModel
    {
        /// <summary>
        /// All dependencies go straight to the base class; the menu keeps no state of its own.
        /// </summary>
        public MenuViewModel(IApplicationService applicationService, IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider)
            : base(applicationService, errorService, messenger, navigationService, logProvider) { }

        public void GoProfileView()
        {
            try
            {
                NavigationService.Navigate<ProfileViewModel>();
            }
            catch (Exception e)
            {
                // This class does not override OnException, so the base class's handling applies.
                OnException(e);
            }
        }

        public void GoSettingsView()
        {
            try
            {
                // Settings, profile, about and subscription are opened without a parameter; only
                // the guide screen receives one.
                NavigationService.Navigate<SettingsViewModel>();
            }
            catch (Exception e)
            {
                OnException(e);
            }
        }

        public void GoAboutView()
        {
            try
            {
                NavigationService.Navigate<AboutViewModel>();
            }
            catch (Exception e)
            {
                OnException(e);
            }
        }

        public void GoGuideView()
        {
            try
            {
                // The guide screen is opened with true as its parameter.
                NavigationService.Navigate<GuidesViewModel, bool>(true);
            }
            catch (Exception e)
            {
                OnException(e);
            }
        }

        public void GoSubscriptionView()
        {
            try
            {
                NavigationService.Navigate<SubscriptionViewModel>();
            }
            catch (Exception e)
            {
                OnException(e);
            }
        }
    }
}
