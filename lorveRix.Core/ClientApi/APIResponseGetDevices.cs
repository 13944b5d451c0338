using System.Collections.Generic;

namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// list_devices' reply: the devices bound to the account.
    /// </summary>
    public class APIResponseGetDevices : IAPIResponse
    {
        public bool Succeed { get; set; }
        public string Error { get; set; }
        public List<APIResponseDevice> Devices { get; set; }
    }
}
