namespace lorveRix.Core.Models
{
    /// <summary>
    /// The signed-in user's name and picture, as the portal's site info gives them.
    /// </summary>
    public class UserInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhotoProfileUrl { get; set; }
        public string FullName => FirstName + " " + LastName;
    }
}
