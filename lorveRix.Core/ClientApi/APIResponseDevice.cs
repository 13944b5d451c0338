/*
 * One device entry in the list_devices reply. Helpers.ConvertTo copies each of these fields into a
 * DeviceInfo and leaves its IsCurrent flag unset.
 */
using System;

namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// One device of list_devices.
    /// </summary>
    public class APIResponseDevice
    {
        public int Id { get; set; }
        public string UUID { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public DateTime Date { get; set; }
    }
}
