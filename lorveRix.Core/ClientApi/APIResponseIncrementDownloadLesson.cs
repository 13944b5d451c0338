namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// download_second's reply; Error is cannot_download past the limit.
    /// </summary>
    public class APIResponseIncrementDownloadLesson : IAPIResponse
    {
        public bool Succeed { get; set; }
        public string Error { get; set; }
    }
}
