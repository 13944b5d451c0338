using System;

namespace lorveRix.Core.Services.Interface
{
    /// <summary>
    /// A subscription refused by the store or the portal; the message is shown to the user.
    /// </summary>
    public class SubscriptionException : Exception
    {
        public SubscriptionException(string message) : base(message)
        {
        }
    }
}
