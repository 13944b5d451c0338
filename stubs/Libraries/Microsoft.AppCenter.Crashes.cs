// Stands in for Microsoft.AppCenter.Crashes: tracked errors go to the device log.
using Stubs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>Reports handled errors.</summary>
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
            DeviceScreen.Print("crash", $"{exception.GetType().Name}: {exception.Message}{details}");
        }
    }
}
