namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// token.php's reply: a token, or error and errorcode when the sign-in is refused.
    /// </summary>
    public class ApiResponseToken
    {
        public string token { get; set; }
        public string error { get; set; }
        public string errorcode { get; set; }
    }
}
