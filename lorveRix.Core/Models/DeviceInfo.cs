using System;

namespace lorveRix.Core.Models
{
    /// <summary>
    /// A device bound to the account; IsCurrent marks the one the app runs on.
    /// </summary>
    public class DeviceInfo
    {
        public int Id { get; set; }
        public string UUID { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
        public DateTime Date { get; set; }
        public bool IsCurrent { get; set; }
    }
}
