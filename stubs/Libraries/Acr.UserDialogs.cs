// Stands in for Acr.UserDialogs: alerts, confirms, loading and toasts shown on the device's text screen.
using Stubs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>Holds the app's dialogs.</summary>
    public static class UserDialogs
    {
        /// <summary>
        /// Instance is usable before Init here, whereas Acr.UserDialogs on Android throws from
        /// Instance until Init has been called.
        /// </summary>
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

        /// <summary>Dialogs show on the device screen, so the top activity is not needed; a fresh instance is set.</summary>
        public static void Init(Func<object> topActivity)
        {
            // The topActivity factory is ignored, whereas the library uses it to find the activity
            // its dialogs show on; confirms still open on the replaced instance can no longer be
            // answered through Instance.
            Instance = new UserDialogsImpl();
        }
    }

    /// <summary>The dialogs the app shows.</summary>
    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(ConfirmConfig config);
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(ToastConfig config);
    }

    /// <summary>Prints dialogs on the device screen; confirms wait, in order, for the device user's Answer.</summary>
    public class UserDialogsImpl : IUserDialogs
    {
        private readonly List<Action<bool>> _pendingConfirms = new List<Action<bool>>();

        public bool HasPendingConfirm
        {
            get { lock (_pendingConfirms) return _pendingConfirms.Count > 0; }
        }

        /// <summary>
        /// okText and a toast's colour, position and duration are ignored, and disposing does
        /// nothing, whereas the library's dialogs show these and close on Dispose.
        /// </summary>
        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            DeviceScreen.Print("alert", Text(title, message));
            return new Dismissal(() => { });
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public IDisposable Confirm(ConfirmConfig config) => Ask(config, ok => { });

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            var answered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Ask(config, answered.SetResult);
            return answered.Task;
        }

        /// <summary>The device user answers the oldest open confirm.</summary>
        public void Answer(bool ok)
        {
            Action<bool> answer;
            lock (_pendingConfirms)
            {
                answer = _pendingConfirms[0];
                _pendingConfirms.RemoveAt(0);
            }
            answer(ok);
        }

        public void ShowLoading(string title = null) => DeviceScreen.Print("loading", title ?? "");

        public void HideLoading() => DeviceScreen.Print("loading-hidden", "");

        public IDisposable Toast(ToastConfig config)
        {
            DeviceScreen.Print("toast", config.Message);
            return new Dismissal(() => { });
        }

        private IDisposable Ask(ConfirmConfig config, Action<bool> then)
        {
            Action<bool> answer = ok => { config.OnAction?.Invoke(ok); then(ok); };
            lock (_pendingConfirms) _pendingConfirms.Add(answer);
            DeviceScreen.Print("confirm", $"{Text(config.Title, config.Message)} [{config.OkText}/{config.CancelText}]");
            return new Dismissal(() => { lock (_pendingConfirms) _pendingConfirms.Remove(answer); });
        }

        private static string Text(string title, string message) => string.IsNullOrEmpty(title) ? message : $"{title}: {message}";

        /// <summary>Closes a dialog when disposed.</summary>
        private class Dismissal : IDisposable
        {
            private readonly Action _dismiss;

            public Dismissal(Action dismiss)
            {
                _dismiss = dismiss;
            }

            public void Dispose() => _dismiss();
        }
    }

    /// <summary>A yes/no question.</summary>
    public class ConfirmConfig
    {
        public string Message { get; set; }
        public string Title { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    /// <summary>A short message with its colour, place and duration.</summary>
    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public Color? BackgroundColor { get; set; }
        public ToastPosition Position { get; set; } = ToastPosition.Bottom;
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
    }

    /// <summary>Where a toast shows.</summary>
    public enum ToastPosition
    {
        Top,
        Bottom
    }
}
