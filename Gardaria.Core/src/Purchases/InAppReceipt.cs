/*
 * Purchase record holding a SKU, a receipt string and optional extra data; all three stay settable
 * after construction.
 */
namespace Gardaria.Core.Purchases
{
    public class InAppReceipt
    {
        /// <summary>
        /// data defaults to null and is stored as object, so Data can later hold a value of any
        /// type.
        /// </summary>
        public InAppReceipt(string sku, string receipt, string data = null)
        {
            Sku = sku;
            Receipt = receipt;
            Data = data;
        }

        /// <summary>
        /// SKU
        /// </summary>
        public string Sku { get; set; }

        /// <summary>
        /// Receipt
        /// </summary>
        public string Receipt { get; set; }

        /// <summary>
        /// Additional data
        /// </summary>
        public object Data { get; set; }
    }
}
