namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// The sign-in request sent to token.php, with the device that signs in.
    /// </summary>
    public class ApiRequestToken
    {
        public string username { get; set; }
        public string password { get; set; }
        public string uuid { get; set; }
        public string appid { get; set; }
        public string name { get; set; }
        public string model { get; set; }
        public string platform { get; set; }
        public string version { get; set; }
    }
}
