namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// An error report for api/json.php; stored as errors/*.err while the portal is out of reach.
    /// </summary>
    public class APIRequestError
    {
        public string ErrorMessage { get; set; }
        public string ExtraInfo { get; set; }
        public string ErrorSource { get; set; }
        public string ErrorStackTrace { get; set; }
        public string ModelApp { get; set; }
        public int UserId { get; set; }
    }
}
