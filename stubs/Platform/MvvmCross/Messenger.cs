// Stand-in for MvvmCross.Plugin.Messenger: publish/subscribe of messages by type, with tokens.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        readonly Action _dispose;
        internal MvxSubscriptionToken(Action dispose) { _dispose = dispose; }
        public void Dispose() => _dispose();
    }

    public enum MvxReference { Weak, Strong }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        void Publish(MvxMessage message);
    }

    public class MvxMessengerHub : IMvxMessenger
    {
        readonly List<(Type Type, Action<MvxMessage> Action, MvxSubscriptionToken Token)> _subscriptions = new List<(Type, Action<MvxMessage>, MvxSubscriptionToken)>();

        /// <summary>
        /// The stub ignores reference and tag. Each subscription stays held until its token is
        /// disposed, whereas MvvmCross drops a weak subscription once the token is collected.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
        {
            MvxSubscriptionToken token = null;
            token = new MvxSubscriptionToken(() => Unsubscribe<TMessage>(token));
            lock (_subscriptions)
                _subscriptions.Add((typeof(TMessage), m => deliveryAction((TMessage)m), token));
            return token;
        }

        /// <summary>
        /// The stub delivers on the publisher's thread, unlike MvvmCross, which posts delivery to
        /// the UI thread.
        /// </summary>
        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Subscribe(deliveryAction, reference, tag);

        public void Unsubscribe<TMessage>(MvxSubscriptionToken token) where TMessage : MvxMessage
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Token == token);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage => Publish((MvxMessage)message);

        public void Publish(MvxMessage message)
        {
            List<Action<MvxMessage>> actions;
            lock (_subscriptions)
                actions = _subscriptions.Where(s => s.Type.IsInstanceOfType(message)).Select(s => s.Action).ToList();
            foreach (var action in actions)
                action(message);
        }
    }
}
