/*
 * Platform-neutral store contract covering product lookup by SKU, buying, reading and consuming
 * purchases, and restoring products.
 */
using System.Threading.Tasks;

namespace Gardaria.Core.Purchases
{
    public interface IInAppPurchases
    {
        Task<InAppProduct[]> GetInAppProduct(params string[] sku);
        void Buy(InAppProduct product);
        Task<InAppReceipt[]> GetPurchases();
        void ConsumePurchase(string sku, string token);
        Task<bool> RestoreProducts();
    }
}
