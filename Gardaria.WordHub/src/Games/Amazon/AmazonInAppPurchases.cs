/*
 * Adapts the Amazon in-app purchasing service to the app's IInAppPurchases contract. The
 * constructor registers three response listeners with the Amazon service. GetInAppProduct and
 * GetPurchases each store a fresh TaskCompletionSource, send an asynchronous request and return
 * the pending task, which the matching listener later completes with converted products or
 * receipts. Buy returns nothing; receipts for completed purchases are broadcast through
 * MessageManager instead. Only one pending request of each kind is held, so a new call replaces
 * the stored completion source.
 */
using Gardaria.Core;
using com.amazon.device.iap.cpt;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardaria.Core.Purchases;

namespace Gardaria.Games.Amazon
{
    public class AmazonInAppPurchases : IInAppPurchases
    {
        /// <summary>
        /// Resolved from the service singleton on every access rather than kept in a field.
        /// </summary>
        private IAmazonIapV2 IapService => AmazonIapV2Impl.Instance;

        /// <summary>
        /// Set by GetInAppProduct and completed by ProductListener.
        /// </summary>
        private TaskCompletionSource<InAppProduct[]> GetProductsTask;
        /// <summary>
        /// Set by GetPurchases and completed by ProductUpdateListener.
        /// </summary>
        private TaskCompletionSource<InAppReceipt[]> GetProductUpdatesTask;

        public AmazonInAppPurchases()
        {
            IapService.AddGetProductDataResponseListener(ProductListener);
            IapService.AddGetPurchaseUpdatesResponseListener(ProductUpdateListener);
            IapService.AddPurchaseResponseListener(PurchaseListener);
        }

        private void PurchaseListener(PurchaseResponse resp)
        {
            // A null response or one without a receipt sends no message.
            if (resp == null || resp.PurchaseReceipt == null) return;

            var inAppReceipt = new InAppReceipt(resp.PurchaseReceipt.Sku, resp.RequestId, null);
            MessageManager.Send(new Core.Messages.PurchaseReceivedMessage(this, inAppReceipt));
        }

        private void ProductUpdateListener(GetPurchaseUpdatesResponse resps)
        {
            var updates = new List<InAppReceipt>();
            foreach (var resp in resps.Receipts)
            {
                var inAppReceipt = new InAppReceipt(resp.Sku, resp.ReceiptId, null);
                updates.Add(inAppReceipt);
            }
            // TrySetResult does nothing if no request is pending (field null) or the task was
            // already completed by an earlier response.
            GetProductUpdatesTask?.TrySetResult(updates.ToArray());
        }

        private void ProductListener(GetProductDataResponse products)
        {
            var inAppProducts = new List<InAppProduct>();
            foreach (var resp in products.ProductDataMap)
            {
                // The map key is the SKU; the raw product data object is passed along with its
                // title and price.
                var inAppProduct = new InAppProduct(resp.Key, resp.Value, resp.Value.Title, resp.Value.Price);
                inAppProducts.Add(inAppProduct);
            }
            GetProductsTask?.TrySetResult(inAppProducts.ToArray());
        }

        Task<InAppProduct[]> IInAppPurchases.GetInAppProduct(params string[] sku)
        {
            var skusInput = new SkusInput();
            // Replaced before the request is sent so the listener always completes the source for
            // this call.
            GetProductsTask = new TaskCompletionSource<InAppProduct[]>();

            skusInput.Skus = new List<string>(sku);

            IapService.GetProductData(skusInput);

            return GetProductsTask.Task;
        }

        public Task<InAppReceipt[]> GetPurchases()
        {
            GetProductUpdatesTask = new TaskCompletionSource<InAppReceipt[]>();
            // Reset = true asks for the full receipt history rather than only changes since the
            // previous request.
            var resetResponse = new ResetInput() { Reset = true };
            IapService.GetPurchaseUpdates(resetResponse);

            return GetProductUpdatesTask.Task;
        }

        public Task<bool> RestoreProducts()
        {
            return null;
        }

        public void Buy(InAppProduct product)
        {
            // No result is returned here; the outcome arrives later through PurchaseListener.
            var skuInput = new SkuInput() { Sku = product.Sku };
            IapService.Purchase(skuInput);
        }

        void IInAppPurchases.ConsumePurchase(string sku, string token)
        {
            // The token is sent as the Amazon receipt id, matching the ReceiptId that
            // ProductUpdateListener stores in each receipt.
            var notifyInput = new NotifyFulfillmentInput() { ReceiptId = token, FulfillmentResult = "FULFILLED" };
            IapService.NotifyFulfillment(notifyInput);
        }
    }
}
