// Stand-in for the TinyMessenger hub library: written from this project's callers.
// Message base classes, the subscription token and a hub implementing ITinyMessengerHub
// (declared with the other interfaces in Gardaria.Core/src/TinyMessenger/mobilecore.cs).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace TinyMessenger
{
    /// <summary>
    /// Message base types and an in-process hub that keeps subscriptions in a locked list. Each
    /// publish snapshots the live matching subscriptions and calls them outside the lock, logging a
    /// subscriber's exception and going on. Disposing a token unsubscribes it through the hub by
    /// reflection.
    /// </summary>
    public abstract class TinyMessageBase : ITinyMessage
    {
        protected TinyMessageBase(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    public class GenericTinyMessage<TContent> : TinyMessageBase
    {
        public GenericTinyMessage(object sender, TContent content)
            : base(sender)
        {
            Content = content;
        }

        public TContent Content { get; protected set; }
    }

    /// <summary>Identifies one subscription; disposing it unsubscribes from the hub.</summary>
    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        private readonly WeakReference _hub;
        private readonly Type _messageType;

        public TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
        {
            _hub = new WeakReference(hub ?? throw new ArgumentNullException(nameof(hub)));
            // TinyMessenger rejects a message type that does not implement ITinyMessage with
            // ArgumentOutOfRangeException; this token accepts any type.
            _messageType = messageType ?? throw new ArgumentNullException(nameof(messageType));
        }

        public void Dispose()
        {
            if (_hub.Target is ITinyMessengerHub hub)
            {
                typeof(ITinyMessengerHub).GetMethod(nameof(ITinyMessengerHub.Unsubscribe))
                    .MakeGenericMethod(_messageType)
                    .Invoke(hub, new object[] { this });
            }
        }
    }

    public sealed class TinyMessengerHub : ITinyMessengerHub
    {
        private readonly List<Entry> _subscriptions = new List<Entry>();
        private readonly object _lock = new object();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
            => Add(deliveryAction, m => true, true, null);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Add(deliveryAction, m => true, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Add(deliveryAction, m => true, useStrongReferences, null);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Add(deliveryAction, m => true, useStrongReferences, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage
            => Add(deliveryAction, messageFilter, true, null);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Add(deliveryAction, messageFilter, true, proxy);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences) where TMessage : class, ITinyMessage
            => Add(deliveryAction, messageFilter, useStrongReferences, null);

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool useStrongReferences, ITinyMessageProxy proxy) where TMessage : class, ITinyMessage
            => Add(deliveryAction, messageFilter, useStrongReferences, proxy);

        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            if (subscriptionToken == null)
            {
                throw new ArgumentNullException(nameof(subscriptionToken));
            }
            lock (_lock)
            {
                foreach (var entry in _subscriptions.Where(e => e.Subscription.SubscriptionToken == subscriptionToken && e.MessageType == typeof(TMessage)))
                {
                    entry.Removed = true;
                }
                _subscriptions.RemoveAll(e => e.Removed);
            }
        }

        /// <summary>Delivers now, on this thread, to the subscriptions present when publishing starts.</summary>
        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            List<Entry> snapshot;
            lock (_lock)
            {
                _subscriptions.RemoveAll(e => !e.IsAlive());
                snapshot = _subscriptions.Where(e => e.MessageType.IsInstanceOfType(message)).ToList();
            }
            foreach (var entry in snapshot)
            {
                try
                {
                    if (!entry.Removed && entry.Subscription.ShouldAttemptDelivery(message))
                    {
                        if (entry.Proxy != null)
                        {
                            entry.Proxy.Deliver(message, entry.Subscription);
                        }
                        else
                        {
                            entry.Subscription.Deliver(message);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failing subscriber must not stop delivery to the others.
                    System.Diagnostics.Debug.WriteLine("TinyMessenger: subscriber of " + entry.MessageType.Name + " threw: " + e);
                }
            }
        }

        public void PublishAsync<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            PublishAsync(message, null);
        }

        /// <summary>Publishes on the thread pool; the callback runs once every subscriber has been called.</summary>
        public void PublishAsync<TMessage>(TMessage message, AsyncCallback callback) where TMessage : class, ITinyMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            var task = Task.Run(() => Publish(message));
            if (callback != null)
            {
                task.ContinueWith(t => callback(t), TaskScheduler.Default);
            }
        }

        private TinyMessageSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter, bool strong, ITinyMessageProxy proxy)
            where TMessage : class, ITinyMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }
            if (messageFilter == null)
            {
                throw new ArgumentNullException(nameof(messageFilter));
            }
            var token = new TinyMessageSubscriptionToken(this, typeof(TMessage));
            var subscription = new Subscription<TMessage>(token, deliveryAction, messageFilter, strong);
            lock (_lock)
            {
                _subscriptions.Add(new Entry { MessageType = typeof(TMessage), Subscription = subscription, Proxy = proxy, IsAlive = () => subscription.IsAlive });
            }
            return token;
        }

        private sealed class Entry
        {
            public Type MessageType;
            public ITinyMessageSubscription Subscription;
            public ITinyMessageProxy Proxy;
            public Func<bool> IsAlive;
            public volatile bool Removed;
        }

        /// <summary>With weak references the targets of the action and filter are held weakly; once collected, nothing is delivered.</summary>
        private sealed class Subscription<TMessage> : ITinyMessageSubscription where TMessage : class, ITinyMessage
        {
            private readonly Handler _action;
            private readonly Handler _filter;

            public Subscription(TinyMessageSubscriptionToken token, Action<TMessage> action, Func<TMessage, bool> filter, bool strong)
            {
                SubscriptionToken = token;
                _action = new Handler(action, strong);
                _filter = new Handler(filter, strong);
            }

            public TinyMessageSubscriptionToken SubscriptionToken { get; }

            public bool IsAlive => _action.IsAlive && _filter.IsAlive;

            public bool ShouldAttemptDelivery(ITinyMessage message)
                => message is TMessage && IsAlive && _filter.Invoke(message) is bool pass && pass;

            public void Deliver(ITinyMessage message)
            {
                if (message is TMessage)
                {
                    _action.Invoke(message);
                }
            }
        }

        private sealed class Handler
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;

            public Handler(Delegate value, bool strong)
            {
                // Weak handlers here hold the delegate's target weakly and its method strongly,
                // and a delegate with no target is held strongly. TinyMessenger instead holds the
                // delegate itself weakly, so there a lambda with no other reference can stop
                // receiving once it is collected.
                if (strong || value.Target == null)
                {
                    _strong = value;
                }
                else
                {
                    _target = new WeakReference(value.Target);
                    _method = value.Method;
                }
            }

            public bool IsAlive => _strong != null || _target.IsAlive;

            public object Invoke(object argument)
            {
                var target = _strong != null ? null : _target.Target;
                if (_strong == null && target == null)
                {
                    return null;
                }
                try
                {
                    return _strong != null ? _strong.DynamicInvoke(argument) : _method.Invoke(target, new[] { argument });
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    throw;
                }
            }
        }
    }
}
