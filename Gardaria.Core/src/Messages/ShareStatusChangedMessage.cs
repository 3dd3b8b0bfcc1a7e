/*
 * Messenger message whose content is a MyPlayerInfo.ShareStatuses value, passed straight to the
 * generic base.
 */
using Gardaria.Connect.Responses;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class ShareStatusChangedMessage : GenericTinyMessage<MyPlayerInfo.ShareStatuses>
    {
        public ShareStatusChangedMessage(object sender, MyPlayerInfo.ShareStatuses content)
            : base(sender, content)
        {
        }
    }
}
