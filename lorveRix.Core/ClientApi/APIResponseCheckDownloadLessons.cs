namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// download_first's reply: whether the user may download the lesson.
    /// </summary>
    public class APIResponseCheckDownloadLessons : IAPIResponse
    {
        public bool Succeed { get; set; }
        public string Error { get; set; }
    }
}
