/*
 * Messenger message whose content is an InAppReceipt holding the SKU, the receipt string and extra
 * data.
 */
using Gardaria.Core.Purchases;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class PurchaseReceivedMessage : GenericTinyMessage<InAppReceipt>
    {
        public PurchaseReceivedMessage(object sender, InAppReceipt content)
            : base(sender, content)
        { }
    }
}
