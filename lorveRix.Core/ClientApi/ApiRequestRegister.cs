namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// A new account for json.php.
    /// </summary>
    public class ApiRequestRegister
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Class { get; set; }
    }
}
