/*
 * Messenger message with no payload beyond its sender.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class CurrentPlayerUpdated : TinyMessageBase
    {
        public CurrentPlayerUpdated(object sender)
            : base(sender)
        {
        }
    }
}
