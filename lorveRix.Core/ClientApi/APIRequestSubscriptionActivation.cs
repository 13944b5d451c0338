namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// A store purchase for ios/index.php to activate on the account.
    /// </summary>
    public class APIRequestSubscriptionActivation
    {
        public string UserID { get; set; }
        public string Token { get; set; }
        public string Class { get; set; }
        public string Receipt { get; set; }
        public string TransactionId { get; set; }
    }
}
