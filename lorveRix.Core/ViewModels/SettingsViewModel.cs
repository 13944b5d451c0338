/*
 * Lists the user's registered devices and lets one be removed. Initialize fetches the list from
 * the client API when connected and flags the entry whose UUID matches this device's UUID. Prepare
 * wires the remove command, which asks for confirmation in a dialog and then calls the API.
 * Removing the current device clears stored lessons, unloads the application state and returns to
 * login. Errors from either path go through OnException, which hides the loading dialog first.
 */
using Acr.UserDialogs;
using lorveRix.Core.ClientApi;
using lorveRix.Core.Models;
using lorveRix.Core.Services.Interface;
using lorveRix.Core.Utils;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace lorveRix.Core.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        private IClientApiService _clientApiService;
        private ISystemInfoService _systemInfoService;

        /// <summary>
        /// This stays null until Initialize runs while connected; without a connection it is never
        /// assigned.
        /// </summary>
        private MvxObservableCollection<DeviceListItemViewModel>
            _devices;

        /// <summary>
        /// The method returns a completed task right away, because Confirm only shows the dialog
        /// and the removal runs later in OnAction. So RemoveDeviceTask finishes before the user
        /// answers, and errors in the removal are caught inside the callback rather than by the
        /// notify task.
        /// </summary>
        private Task RemoveDevice(DeviceListItemViewModel device)
        {
            try
            {
                UserDialogs.Instance.Confirm(new ConfirmConfig
                {
                    Message = Localization.Messages.ConfirmRemoveDeviceMessage,
                    Title = device.Name + " " + device.Platform,
                    OkText = Localization.Messages.OkMessage,
                    CancelText = Localization.Messages.CancelMessage,
                    OnAction = async (confirmed) =>
                    {
                        try
                        {
                            // A cancel simply returns, with no loading dialog or API call.
                            if (!confirmed)
                                return;

                            UserDialogs
                            .Instance
                            .ShowLoading("");

                            // The call takes the session token, the user id and the device id. The
                            // loading dialog is hidden as soon as the call returns, before the
                            // result is inspected.
                            var result = await _clientApiService
                                .RemoveDevice(this.ApplicationService.Token, this.ApplicationService.UserCredentials.UserId, device.Id);

                            UserDialogs
                                .Instance
                                .HideLoading();

                            if (result.Succeed)
                            {
                                // Removing the device this app runs on ends the session: stored
                                // lessons are cleared, the application service unloads, this view
                                // closes and login opens with false.
                                if (device.IsCurrent)
                                {
                                    await ApplicationService.ClearAllStoredLessons();

                                    await ApplicationService.Unload();

                                    await NavigationService.Close(this);

                                    await NavigationService.Navigate<LoginViewModel, bool>(false);
                                }

                                // The item is also removed from the bound list on the
                                // current-device path, so the list updates without a new fetch.
                                Devices
                                    .Remove(device);

                                // NbRemoveDevices chooses the message. 0 and 1 have their own
                                // texts, and any other value fills the format placeholder, so 3
                                // produces the many-chances message with 3 in it.
                                switch(result.NbRemoveDevices)
                                {
                                    case 0:
                                        Toast
                                            .ShowToast(Localization.Messages.RemoveDevicesZeroChanceMessage, 
                                            TimeSpan.FromSeconds(10));
                                        break;
                                    case 1:
                                        Toast
                                            .ShowToast(Localization.Messages.RemoveDevicesOneChanceMessage, 
                                            TimeSpan.FromSeconds(10));
                                        break;
                                    default:
                                        Toast
                                            .ShowToast(string.Format(Localization.Messages.RemoveDevicesManyChanceMessage, result.NbRemoveDevices), 
                                            TimeSpan.FromSeconds(10));
                                        break;
                                }
                            }
                            else
                            {
                                // This code gets an alert and a return instead of being reported.
                                // Every other error code becomes an exception that carries the
                                // server's error text.
                                if (result.Error == "cannot_delete_device")
                                {
                                    await UserDialogs.Instance.AlertAsync(
                                        Localization.Messages.RemoveDeviceExeedMessage, "", 
                                        Localization.Messages.OkMessage);

                                    return;
                                }

                                OnException(new Exception("SettingsViewModel.RemoveDevice : clientApiService.RemoveDevice " + result.Error));
                            }
                        }
                        catch (Exception ex)
                        {
                            OnException(ex);
                        }
                    }
                });
            }
            catch(Exception ex)
            {
                OnException(ex);
            }
            
            return Task.CompletedTask;
        }

        public SettingsViewModel(IClientApiService clientApiService, ISystemInfoService systemInfoService, IApplicationService applicationService,
            IErrorService errorService, IMvxMessenger messenger, IMvxNavigationService navigationService, IMvxLogProvider logProvider)
            : base(applicationService, errorService, messenger, navigationService, logProvider)
        {
            _clientApiService = clientApiService;
            _systemInfoService = systemInfoService;
        }

        public override void Prepare()
        {
            Title = Localization.Messages.SettingsViewTitle;

            // Each execution replaces RemoveDeviceTask with a wrapper for the device passed as the
            // command parameter.
            RemoveDeviceCommand = new MvxCommand<DeviceListItemViewModel>((device) =>
            {
                RemoveDeviceTask = MvxNotifyTask
                    .Create(() => RemoveDevice(device), OnException);
            });
        }

        public override async Task Initialize()
        {
            try
            {
                var devices = new MvxObservableCollection<DeviceListItemViewModel>();

                if (this.ApplicationService.IsConnected)
                {
                    var res = await _clientApiService
                        .GetDevices(this.ApplicationService.Token, ApplicationService.UserCredentials.UserId);

                    if (res.Succeed)
                    {
                        // ConvertTo turns the response entries into device objects. The one whose
                        // UUID equals the local system UUID is flagged IsCurrent, and the remove
                        // flow uses that flag to end the session.
                        foreach (var dto in res.Devices.ConvertTo())
                        {
                            if (dto.UUID == _systemInfoService.UUID)
                            {
                                dto.IsCurrent = true;
                            }

                            devices.Add(new DeviceListItemViewModel(dto));
                        }
                    }
                    else
                        OnException(new Exception("SettingsViewModel.Initialize : clientApiService.GetDevices : " + res.Error));

                    // Devices is assigned a new collection even when the fetch failed, so a failed
                    // fetch shows an empty list, not a stale one.
                    Devices = new MvxObservableCollection<DeviceListItemViewModel>(devices);
                }
            }
            catch(Exception ex)
            {
                OnException(ex);
            }
            
        }

        public override void ViewAppeared()
        {
            // The tips toast appears each time the view is shown, before the base handling runs.
            Toast
                .ShowToast(Localization.Messages.RemoveDevicesTips, Color.Orange, TimeSpan.FromSeconds(15));

            base.ViewAppeared();
        }

        #region Properties
        private MvxNotifyTask
            _removeDeviceTask;

        public MvxNotifyTask RemoveDeviceTask
        {
            get { return _removeDeviceTask; }
            private set { SetProperty(ref _removeDeviceTask, value); }
        }

        public MvxCommand<DeviceListItemViewModel> RemoveDeviceCommand
        {
            get;
            set;
        }

        public MvxObservableCollection<DeviceListItemViewModel> Devices
        {
            get => _devices;
            set => SetProperty(ref _devices, value);
        }

        public string EmptyMessage
        {
            get
            {
                return Localization.Messages.DevicesListEmptyMessage;
            }
        }

        public bool IsEmptyMessageVisible
        {
            // Visibility depends only on connectivity, not on whether Devices is empty.
            get => !ApplicationService.IsConnected;
        }
        #endregion

        protected override void OnException(Exception exception)
        {
            // This hides the loading dialog that the removal callback may have left open.
            UserDialogs
                .Instance
                .HideLoading();

            base.OnException(exception);
        }
    }
}
