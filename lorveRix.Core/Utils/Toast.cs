/*
 * Static shortcuts that forward toast requests to the IToastService. The service is resolved from
 * the MvvmCross container anew on each call rather than kept.
 */
using lorveRix.Core.Services.Interface;
using MvvmCross;
using System;
using System.Drawing;

namespace lorveRix.Core.Utils
{
    /// <summary>
    /// Shows toasts through the registered IToastService, so callers need no reference to it.
    /// </summary>
    public static class Toast
    {
        /// <summary>
        /// Resolving throws if no IToastService has been registered, so these helpers can only be
        /// used after app setup has registered one.
        /// </summary>
        static IToastService Service => Mvx.IoCProvider.Resolve<IToastService>();

        public static void ShowToast(string message, TimeSpan? duration = null) => Service.ShowToast(message, duration);

        public static void ShowToast(string message, Color backgroundColor) => Service.ShowToast(message, backgroundColor);

        public static void ShowToast(string message, Color backgroundColor, TimeSpan duration) => Service.ShowToast(message, backgroundColor, duration);

        /// <summary>
        /// Only the full top overload is offered here; the other top variants exist only on the
        /// service.
        /// </summary>
        public static void ShowToastTop(string message, Color backgroundColor, TimeSpan duration) => Service.ShowToastTop(message, backgroundColor, duration);
    }
}
