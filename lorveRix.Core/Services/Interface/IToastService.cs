/*
 * Shows short messages either in the default position or at the top. Each variant has three
 * overloads: an optional duration, a System.Drawing background colour, or both colour and
 * duration.
 */
using System;
using System.Drawing;

namespace lorveRix.Core.Services.Interface
{
    public interface IToastService
    {
        void ShowToast(string message, TimeSpan? duration = null);

        void ShowToast(string message, Color backgroundColor);

        void ShowToast(string message, Color backgroundColor, TimeSpan duration);

        void ShowToastTop(string message, TimeSpan? duration = null);

        void ShowToastTop(string message, Color backgroundColor);

        void ShowToastTop(string message, Color backgroundColor, TimeSpan duration);
    }
}
