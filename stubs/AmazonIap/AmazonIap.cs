// Stand-in for the Amazon In-App Purchasing plugin (com.amazon.device.iap.cpt). The store answers "unpaid": product
// data is returned for the asked SKUs, the purchase history is empty, and a purchase fails without a receipt.
// Responses reach the registered listeners on the UI thread after the request returns.
using System;
using System.Collections.Generic;
using AndroidHost;

namespace com.amazon.device.iap.cpt
{
    public delegate void GetProductDataResponseDelegate(GetProductDataResponse response);
    public delegate void GetPurchaseUpdatesResponseDelegate(GetPurchaseUpdatesResponse response);
    public delegate void PurchaseResponseDelegate(PurchaseResponse response);

    public sealed class SkusInput { public List<string> Skus { get; set; } }
    public sealed class SkuInput { public string Sku { get; set; } }
    public sealed class ResetInput { public bool Reset { get; set; } }
    public sealed class NotifyFulfillmentInput { public string ReceiptId { get; set; } public string FulfillmentResult { get; set; } }

    public sealed class ProductData { public string Title { get; set; } public string Price { get; set; } }
    public sealed class PurchaseReceipt { public string Sku { get; set; } public string ReceiptId { get; set; } }

    public sealed class GetProductDataResponse { public Dictionary<string, ProductData> ProductDataMap { get; set; } }
    public sealed class GetPurchaseUpdatesResponse { public List<PurchaseReceipt> Receipts { get; set; } }
    public sealed class PurchaseResponse { public string RequestId { get; set; } public PurchaseReceipt PurchaseReceipt { get; set; } }

    public interface IAmazonIapV2
    {
        void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener);
        void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener);
        void AddPurchaseResponseListener(PurchaseResponseDelegate listener);
        void GetProductData(SkusInput input);
        void GetPurchaseUpdates(ResetInput input);
        void Purchase(SkuInput input);
        void NotifyFulfillment(NotifyFulfillmentInput input);
    }

    public sealed class AmazonIapV2Impl : IAmazonIapV2
    {
        public static IAmazonIapV2 Instance { get; } = new AmazonIapV2Impl();
        event GetProductDataResponseDelegate ProductData;
        event GetPurchaseUpdatesResponseDelegate PurchaseUpdates;
        event PurchaseResponseDelegate PurchaseDone;
        AmazonIapV2Impl() { }

        public void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener) => ProductData += listener;
        public void AddGetPurchaseUpdatesResponseListener(GetPurchaseUpdatesResponseDelegate listener) => PurchaseUpdates += listener;
        public void AddPurchaseResponseListener(PurchaseResponseDelegate listener) => PurchaseDone += listener;

        public void GetProductData(SkusInput input)
        {
            var map = new Dictionary<string, ProductData>();
            // Each SKU gets its own name as title and a fixed "$0.99" price, whereas the real
            // plugin returns the title and price set up for that SKU in the Amazon store.
            foreach (var sku in input?.Skus ?? new List<string>()) map[sku] = new ProductData { Title = sku, Price = "$0.99" };
            var resp = new GetProductDataResponse { ProductDataMap = map };
            Platform.Post(() => ProductData?.Invoke(resp));
        }

        public void GetPurchaseUpdates(ResetInput input)
        {
            var resp = new GetPurchaseUpdatesResponse { Receipts = new List<PurchaseReceipt>() };
            Platform.Post(() => PurchaseUpdates?.Invoke(resp));
        }

        public void Purchase(SkuInput input)
        {
            // The SKU asked for is ignored and the response carries no receipt, whereas the real
            // plugin opens Amazon's purchase flow for that SKU.
            var resp = new PurchaseResponse { RequestId = Guid.NewGuid().ToString("N") };
            Platform.Post(() => PurchaseDone?.Invoke(resp));
        }

        /// <summary>
        /// Does nothing here; the real call reports the receipt's fulfillment result to Amazon.
        /// </summary>
        public void NotifyFulfillment(NotifyFulfillmentInput input) { }
    }
}
