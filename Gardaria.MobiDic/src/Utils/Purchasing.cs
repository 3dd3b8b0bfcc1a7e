/*
 * Wraps the store's asynchronous API in callbacks. GetInAppProduct and RestoreProduct are async
 * void, so their results and errors reach the caller only through onComplete and onError.
 * BuyProduct subscribes to PurchaseReceivedMessage before starting the purchase and reports
 * success when a receipt for the same SKU is published.
 */
using System;
using System.Linq;
using Gardaria.Core;
using Gardaria.Core.Messages;
using Gardaria.Core.Purchases;
using TinyIoC;
using TinyMessenger;

namespace Gardaria.MobiDic.Utils
{
    /// <summary>
    /// Callback-style access to the store (Infrastructure.InAppPurchases): product look-up, purchase
    /// (done when the store reports a receipt for the product) and restore.
    /// </summary>
    public static class Purchasing
    {
        public static async void GetInAppProduct(string sku, Action<InAppProduct> onComplete, Action<string> onError = null)
        {
            try
            {
                var products = await Infrastructure.InAppPurchases.GetInAppProduct(sku);
                // The store may return null or several products. Only a product whose Sku equals
                // the requested one counts; otherwise onError gets "Product not found: " plus the
                // SKU.
                var product = products?.FirstOrDefault(p => p.Sku == sku);
                if (product != null)
                    onComplete(product);
                else
                    onError?.Invoke("Product not found: " + sku);
            }
            catch (Exception e)
            {
                // With no onError given, the exception goes nowhere, because an async void method
                // leaves no task for the caller to observe.
                onError?.Invoke(e.Message);
            }
        }

        public static void BuyProduct(InAppProduct product, Action<bool> onComplete, Action<string> onError = null)
        {
            // The token is declared first so the handler can unsubscribe itself. The filter admits
            // only receipts whose SKU matches the product, so the first match calls
            // onComplete(true) once. onComplete is never called with false, and if no matching
            // receipt is published neither callback runs.
            TinyMessageSubscriptionToken token = null;
            // Subscribing before Buy means a receipt published while Buy is still running is not
            // missed.
            token = TinyIoCContainer.Messenger.Subscribe<PurchaseReceivedMessage>(message =>
            {
                TinyIoCContainer.Messenger.Unsubscribe<PurchaseReceivedMessage>(token);
                onComplete(true);
            }, message => message.Content != null && message.Content.Sku == product.Sku);
            try
            {
                Infrastructure.InAppPurchases.Buy(product);
            }
            catch (Exception e)
            {
                // If Buy throws, the subscription is dropped, so a later receipt for this SKU does
                // not also call onComplete.
                TinyIoCContainer.Messenger.Unsubscribe<PurchaseReceivedMessage>(token);
                onError?.Invoke(e.Message);
            }
        }

        public static async void RestoreProduct(InAppProduct product, Action<bool> onComplete, Action<string> onError = null)
        {
            try
            {
                var restored = await Infrastructure.InAppPurchases.RestoreProducts();
                var receipts = restored ? await Infrastructure.InAppPurchases.GetPurchases() : null;
                // Reports true only if the restore succeeded and an owned receipt has this
                // product's SKU. A failed restore skips GetPurchases and reports false.
                onComplete(receipts != null && receipts.Any(r => r.Sku == product.Sku));
            }
            catch (Exception e)
            {
                onError?.Invoke(e.Message);
            }
        }
    }
}
