/*
 * Contract for a disposable object that handles one kind of TinyMessenger message.
 */
using System;
using TinyMessenger;

namespace Gardaria.Core
{
    public interface IReceiver<in TMessage> : IDisposable
        where TMessage : ITinyMessage
    {
        void MessageReceived(TMessage message);
    }
}
