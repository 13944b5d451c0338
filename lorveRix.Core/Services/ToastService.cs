/*
 * Implements IToastService over Acr.UserDialogs. Every public overload forwards to Show, fixing
 * the position to the bottom or the top of the screen. A missing color stays null, and a missing
 * duration falls back to the three-second default. The overloads that take a color without a
 * duration pass null, so the default applies there as well.
 */
using Acr.UserDialogs;
using lorveRix.Core.Services.Interface;
using System;
using System.Drawing;

namespace lorveRix.Core.Services
{
    /// <summary>
    /// Shows toasts with Acr.UserDialogs, at the bottom of the screen or at its top.
    /// </summary>
    public class ToastService : IToastService
    {
        /// <summary>
        /// Used whenever a caller passes no duration.
        /// </summary>
        static readonly TimeSpan _defaultDuration = TimeSpan.FromSeconds(3);

        void Show(string message, Color? backgroundColor, TimeSpan? duration, ToastPosition position)
        {
            // With no color given, BackgroundColor stays null and the library chooses the toast's
            // color.
            UserDialogs.Instance.Toast(new ToastConfig(message)
            {
                BackgroundColor = backgroundColor,
                Position = position,
                Duration = duration ?? _defaultDuration
            });
        }

        public void ShowToast(string message, TimeSpan? duration = null) => Show(message, null, duration, ToastPosition.Bottom);

        public void ShowToast(string message, Color backgroundColor) => Show(message, backgroundColor, null, ToastPosition.Bottom);

        public void ShowToast(string message, Color backgroundColor, TimeSpan duration) => Show(message, backgroundColor, duration, ToastPosition.Bottom);

        public void ShowToastTop(string message, TimeSpan? duration = null) => Show(message, null, duration, ToastPosition.Top);

        public void ShowToastTop(string message, Color backgroundColor) => Show(message, backgroundColor, null, ToastPosition.Top);

        public void ShowToastTop(string message, Color backgroundColor, TimeSpan duration) => Show(message, backgroundColor, duration, ToastPosition.Top);
    }
}
