namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// A file of a resource; fileurl needs the token to be read.
    /// </summary>
    public class ApiResponseContentFile
    {
        public string filename { get; set; }
        public long filesize { get; set; }
        public string fileurl { get; set; }
        public string mimetype { get; set; }
    }
}
