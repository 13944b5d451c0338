namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// core_webservice_get_site_info's reply: who the token belongs to.
    /// </summary>
    public class ApiResponseUser
    {
        public int userid { get; set; }
        public string username { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public string userpictureurl { get; set; }
    }
}
