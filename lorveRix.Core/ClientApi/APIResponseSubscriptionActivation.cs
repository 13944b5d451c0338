/*
 * SubscriptionService.Subscribe reads only Succeed from this reply; false publishes the activation
 * failure and no proof file is written.
 */
namespace lorveRix.Core.ClientApi
{
    /// <summary>
    /// ios/index.php's reply.
    /// </summary>
    public class APIResponseSubscriptionActivation : IAPIResponse
    {
        public bool Succeed { get; set; }
        public string Error { get; set; }
    }
}
