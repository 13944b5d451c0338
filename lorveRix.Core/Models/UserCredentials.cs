namespace lorveRix.Core.Models
{
    /// <summary>
    /// The signed-in account, stored encrypted so the app can sign in again on its own.
    /// </summary>
    public class UserCredentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public int UserId { get; set; }
    }
}
