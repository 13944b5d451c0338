/*
 * Registers the app's shared services as singletons in the MvvmCross container and hands startup
 * to AppStart, so the constructor-injected services of AppStart and the view models can be
 * resolved from the container.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Localization;
using lorveRix.Core.Services;
using lorveRix.Core.Services.Interface;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Localization;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Collections.Concurrent;
using Xamarin.Essentials;

namespace lorveRix.Core
{
    public class App : MvxApplication
    {
        public App() : base()
        {
        }

        public override void Initialize()
        {
            // The text provider reads localized strings from the Strings resx resource manager and
            // backs the TextSource binders in the view models.
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(new MvvmCross.Plugin.ResxLocalization.MvxResxTextProvider(Strings.ResourceManager));
            // Registered through a factory, so UserDialogs.Instance is read when the service is
            // first resolved rather than now.
            Mvx.IoCProvider.RegisterSingleton<IUserDialogs>(() =>  UserDialogs.Instance);

            // ConstructAndRegisterSingleton builds each implementation immediately and resolves
            // its constructor arguments from what is already registered.
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IClientApiService, ClientApiService>();
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IDataEncryptor, DataEncryptor>();
            // Registered under its concrete type, so consumers must ask for SubscriptionService
            // itself rather than an interface.
            Mvx.IoCProvider.ConstructAndRegisterSingleton<SubscriptionService, SubscriptionService>();
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IToastService, ToastService>();
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IErrorService, ErrorService>();
            Mvx.IoCProvider.ConstructAndRegisterSingleton<IApplicationService, ApplicationService>();


            base.RegisterCustomAppStart<AppStart>();
        }
    }
}
