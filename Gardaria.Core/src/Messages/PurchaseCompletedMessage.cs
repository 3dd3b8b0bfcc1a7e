/*
 * Messenger message whose content is an InAppProduct; it can be built from a full product or from
 * a bare SKU.
 */
using Gardaria.Core.Purchases;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class PurchaseCompletedMessage : GenericTinyMessage<InAppProduct>
    {
        public PurchaseCompletedMessage(object sender, InAppProduct content)
            : base(sender, content)
        {
        }

        public PurchaseCompletedMessage(object sender, string sku)
			: base(sender, new InAppProduct(sku))
        {
        }

        /// <summary>
        /// Reads the SKU from the content product.
        /// </summary>
        public string Sku
        {
            get
            {
                return Content.Sku;
            }
        }
    }
}
