using System;

namespace Gardaria.Core.Purchases
{
    /// <summary>
    /// Store product. The SKU-only constructor leaves the native product, title and price null; the
    /// full one fills them from the store.
    /// </summary>
    public class InAppProduct
    {
        public InAppProduct(string sku)
        {
            Sku = sku;
        }

        public InAppProduct(string sku, object nativeProduct, string title, string price)
        {
            Sku = sku;
            NativeProduct = nativeProduct;
            Title = title;
            Price = price;
        }

        /// <summary>
        /// Native product (for iOS - SKProduct)
        /// </summary>
        public object NativeProduct { get; set; }

        /// <summary>
        /// Product title/name
        /// </summary>
        public String Title { get; set; }

        /// <summary>
        /// Pretty price formatted for the store
        /// </summary>
        public String Price { get; set; }


        /// <summary>
        /// SKU
        /// </summary>
        public string Sku { get; set; }
    }
}
