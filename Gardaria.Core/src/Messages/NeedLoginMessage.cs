/*
 * Messenger message with no payload; only its type and sender carry meaning.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class NeedLoginMessage : TinyMessageBase
    {
        public NeedLoginMessage(object sender)
            : base(sender)
        { }
    }
}
