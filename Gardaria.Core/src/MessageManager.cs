using System;
using Gardaria.Commons;
using Gardaria.Core.Events;
using Gardaria.Core.Messages;
using TinyIoC;
using TinyMessenger;

namespace Gardaria.Core
{
    /// <summary>
    /// A class that handles the communication of several components via messages.
    /// </summary>
    public class MessageManager
    {
        /// <summary>
        /// Subscribes the specified action to be invoked when a message is sent.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action">The action.</param>
        /// <returns></returns>
        public static TinyMessageSubscriptionToken Subscribe<T>(Action<T> action) where T : class, ITinyMessage
        {
            // The returned token must be kept to unsubscribe. Subscriptions are made on the shared
            // messenger.
            return TinyIoCContainer.Messenger.Subscribe(action);
        }
        
        /// <summary>
        /// Sends the specified message to all subscribers.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="message">The message.</param>
        public static void Send<T>(T message) where T : class, ITinyMessage
        {
            // Publishes asynchronously: this returns before subscribers run, so callers cannot
            // rely on handlers having finished.
            TinyIoCContainer.Messenger.PublishAsync(message);
        }

        public static void ShowError(object sender, string message)
        {
            // Reported as an ErrorMessage of type Error to whoever subscribes to that message.
            Send(new ErrorMessage(sender, ErrorTypes.Error, message));
        }
    }
}
