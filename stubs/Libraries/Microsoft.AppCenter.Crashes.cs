// Stands in for Microsoft.AppCenter.Crashes: tracked errors go to the device log.
using Stubs;
using System;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>Reports handled errors.</summary>
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            DeviceScreen.Print("crash", $"{exception.GetType().Name}: {exception.Message}");
        }
    }
}
