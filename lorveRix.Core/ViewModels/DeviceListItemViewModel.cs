/*
 * Formats one DeviceInfo for a device list row: the date as day/month/year, a platform label and
 * an icon resource chosen from the Platform string, and a marker text shown only for the current
 * device.
 */
using lorveRix.Core.Models;
using MvvmCross.Base;
using System;

namespace lorveRix.Core.ViewModels
{
    public class DeviceListItemViewModel : MvxNotifyPropertyChanged
    {
        private DeviceInfo _device;

        public DeviceListItemViewModel(DeviceInfo device)
        {
            _device = device;
        }

        public int Id => _device.Id;
        public bool IsCurrent => _device.IsCurrent;
        public string Name => _device.Name;
        public string Platform => GetPlatform();
        public string Version => _device.Version;
        public string Date => _device.Date.ToString("dd/MM/yyyy");
        public string PlatformImage => GetPlatformImage();
        public string CurrentDevice => IsCurrent ? "(الحالي)" : string.Empty;

        /// <summary>
        /// An unknown platform gets an empty image name rather than a fallback icon.
        /// </summary>
        private string GetPlatformImage()
        {
            switch (_device.Platform)
            {
                case "Android":
                    return "res:baseline_android_black_48.png";
                case "iOS":
                    return "res:baseline_phone_iphone_black_48.png";
                case "Win32NT":
                    return "res:baseline_desktop_windows_black_48.png";
                default:
                    return "";
            }        
        }

        /// <summary>
        /// Only Android and iOS show their version; for example, Platform Android with Version 11
        /// gives "( Android 11 )". Win32NT and any unknown platform read "( Windows )".
        /// </summary>
        private string GetPlatform()
        {
            switch (_device.Platform)
            {
                case "Android":
                case "iOS":
                    return "( " + _device.Platform + " " + _device.Version + " )";
                case "Win32NT":
                default:
                    return "( Windows )";
            }
        }
    }
}
