using Gardaria.Core.Purchases;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
	/// <summary>
	/// Initialized from anywhere you want to start in-app purchases process
	/// </summary>
    public class PurchaseRequestMessage : GenericTinyMessage<InAppProduct>
    {
		/// <summary>
		/// Use this form when store details are already loaded.
		/// </summary>
		public PurchaseRequestMessage(object sender, InAppProduct content) : base(sender, content) 
		{
		}

        /// <summary>
        /// Builds a bare product holding only the SKU.
        /// </summary>
        public PurchaseRequestMessage(object sender, string sku) : base(sender, new InAppProduct(sku))
        {
            
        }
	}
}
