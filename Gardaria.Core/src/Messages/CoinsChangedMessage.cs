/*
 * Messenger message whose integer content carries a coin amount.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class CoinsChangedMessage : GenericTinyMessage<int>
    {
        public CoinsChangedMessage(object sender, int content) : base(sender, content)
        {
        }
    }
}
