namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// remove_devices' reply; NbRemoveDevices is the removals left this semester.
    /// </summary>
    public class APIResponseRemoveDevice : IAPIResponse
    {
        public bool Succeed { get; set; }
        public string Error { get; set; }
        public int NbRemoveDevices { get; set; }
    }
}
