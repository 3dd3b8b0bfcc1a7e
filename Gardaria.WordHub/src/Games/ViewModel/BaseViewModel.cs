/*
 * Base for all view models. It raises change notifications on the UI thread and records message
 * subscriptions made through Subscribe, so UnsubscribeAll or Dispose can dispose them together. A
 * lock guards the token list against concurrent calls.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Gardaria.Connect.Responses;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Gardaria.Commons;
using TinyMessenger;
using TinyIoC;

namespace Gardaria.Games.ViewModel
{
    public abstract class BaseViewModel : INotifyPropertyChanged, INotifyObjectChanged, IDisposable
    {
        List<TinyMessageSubscriptionToken> _subscriptions = new List<TinyMessageSubscriptionToken>();
        object _lockObject = new object();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ObjectChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The outer check skips the UI-thread hop when no one is listening; the inner ?.
            // covers handlers removed before the queued call runs.
            if (PropertyChanged != null)
            {
                Gardaria.CommonShared.DeviceHelper.RunOnUiThread(() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)));
            }
        }

        /// <summary>
        /// Raised with plain EventArgs, carrying no property name.
        /// </summary>
        protected virtual void OnObjectChanged([CallerMemberName] string propertyName = null)
        {
            if (ObjectChanged != null)
            {
                Gardaria.CommonShared.DeviceHelper.RunOnUiThread(() => ObjectChanged?.Invoke(this, new EventArgs()));
            }
        }

        protected TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction)
            where TMessage : class, ITinyMessage
        {
            // Subscribes on the container's shared messenger, then records the token so
            // UnsubscribeAll can dispose it; callers may also keep the returned token for
            // Unsubscribe.
            var messageToken = TinyIoCContainer.Messenger.Subscribe(deliveryAction);
            lock (_lockObject)
            {
                _subscriptions.Add(messageToken);
            }
            return messageToken;
        }

        protected TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter)
            where TMessage : class, ITinyMessage
        {
            var messageToken = TinyIoCContainer.Messenger.Subscribe(deliveryAction, messageFilter);
            lock (_lockObject)
            {
                _subscriptions.Add(messageToken);
            }
            return messageToken;
        }

        /// <summary>
        /// A null token is ignored; otherwise the token is removed from the list under the lock and
        /// disposed outside it.
        /// </summary>
        protected void Unsubscribe(TinyMessageSubscriptionToken token)
        {
            if (token == null) return;
            lock (_lockObject)
            {
                _subscriptions.Remove(token);
            }
            token.Dispose();
        }

        protected void UnsubscribeAll()
        {
            lock (_lockObject)
            {
                foreach (var token in _subscriptions)
                {
                    token?.Dispose();
                }
                _subscriptions.Clear();
            }
        }

        /// <summary>
        /// After Dispose the token list is null, so Subscribe, Unsubscribe and UnsubscribeAll must
        /// not be called again on this instance.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeAll();
            _subscriptions = null;
        }
    }
}
