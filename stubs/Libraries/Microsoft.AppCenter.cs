// Stands in for Microsoft.AppCenter: starting the crash-report service.
using Stubs;
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>Starts App Center services.</summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            DeviceScreen.Print("appcenter", "started " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}
