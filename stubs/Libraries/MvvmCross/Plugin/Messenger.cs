// Stands in for MvvmCross.Plugin.Messenger: publish/subscribe of messages by type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    /// <summary>Base of every message.</summary>
    public abstract class MvxMessage
    {
        /// <summary>
        /// The sender is dropped here, while MvvmCross keeps it in the message's Sender property.
        /// </summary>
        protected MvxMessage(object sender)
        {
        }
    }

    /// <summary>Identifies one subscription.</summary>
    public sealed class MvxSubscriptionToken
    {
    }

    /// <summary>Delivers messages to subscribers of their type.</summary>
    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>Calls each subscriber of the message's type on the publishing thread.</summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly Dictionary<Type, Dictionary<MvxSubscriptionToken, Action<MvxMessage>>> _subscriptions =
            new Dictionary<Type, Dictionary<MvxSubscriptionToken, Action<MvxMessage>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var token = new MvxSubscriptionToken();
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var handlers))
                {
                    _subscriptions[typeof(TMessage)] = handlers = new Dictionary<MvxSubscriptionToken, Action<MvxMessage>>();
                }
                // The handler is held strongly until Unsubscribe, unlike MvvmCross, which by
                // default holds a weak reference and drops the subscription once its token is
                // collected.
                handlers[token] = message => deliveryAction((TMessage)message);
            }
            return token;
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
        {
            lock (_subscriptions)
            {
                if (_subscriptions.TryGetValue(typeof(TMessage), out var handlers)) handlers.Remove(token);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> handlers;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(message.GetType(), out var found)) return;
                handlers = found.Values.ToList();
            }
            foreach (var handler in handlers) handler(message);
        }
    }
}
