using MvvmCross.Plugin.Messenger;

namespace lorveRix.Core.Services.Interface
{
    /// <summary>
    /// Published when a subscription attempt ends; the receipt says how.
    /// </summary>
    public class SubscriptionCompletedMessage : MvxMessage
    {
        public SubscriptionCompletedMessage(object sender, Receipt receipt) : base(sender)
        {
            Receipt = receipt;
        }

        public Receipt Receipt { get; private set; }
    }
}
