// Stand-in for Xamarin.InAppBilling (Google Play billing v3): the connection comes up on the UI thread; the store
// knows any product asked for, and answers unpaid: a purchase is shown as an intent and the user cancels it, and
// nothing is owned unless a test's own call (Store.Own) says so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Host = AndroidHost.Platform;

namespace Xamarin.InAppBilling
{
    /// <summary>
    /// Imitates billing with no store behind it. Connect posts its setup through Host.Post,
    /// BuyProduct posts a cancel, or an error for a product that Store holds, and GetPurchases
    /// lists Store's contents.
    /// </summary>
    public static class ItemType
    {
        public const string InApp = "inapp";
        public const string Subscription = "subs";
    }

    public enum InAppBillingErrorType { Unknown, BillingNotSupported, SubscriptionsNotSupported, VerificationFailed, UserCanceled }

    public class Product
    {
        public string ProductId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
        public string Type { get; set; }
    }

    public class Purchase
    {
        public string ProductId { get; set; }
        public string OrderId { get; set; }
        public string PurchaseToken { get; set; }
    }

    // What the device's Google account owns; only tests add to it.
    public static class Store
    {
        static readonly HashSet<string> s_owned = new HashSet<string>();
        public static void Own(string sku) { lock (s_owned) s_owned.Add(sku); }
        public static void Clear() { lock (s_owned) s_owned.Clear(); }
        internal static bool Owns(string sku) { lock (s_owned) return s_owned.Contains(sku); }
        internal static List<string> Owned() { lock (s_owned) return s_owned.ToList(); }
    }

    public delegate void OnProductPurchasedDelegate(int response, Purchase purchase, string purchaseData, string purchaseSignature);
    public delegate void OnPurchaseFailedValidationDelegate(Purchase purchase, string purchaseData, string purchaseSignature);
    public delegate void OnGetProductsErrorDelegate(int responseCode, Bundle ownedItems);
    public delegate void ResponseSkuDelegate(int responseCode, string sku);

    public class InAppBillingHandler
    {
        public event ResponseSkuDelegate BuyProductError;
        public event OnProductPurchasedDelegate OnProductPurchased;
        public event ResponseSkuDelegate OnProductPurchasedError;
        public event OnGetProductsErrorDelegate OnGetProductsError;
        public event Action<string> InAppBillingProcesingError;
        public event OnPurchaseFailedValidationDelegate OnPurchaseFailedValidation;
        public event Action OnUserCanceled;

        /// <summary>
        /// Unlike Google Play, which details only products set up for the app, any requested id
        /// comes back titled by itself and priced "1.99 USD".
        /// </summary>
        public Task<IList<Product>> QueryInventoryAsync(IList<string> skuList, string itemType) =>
            Task.FromResult<IList<Product>>(skuList.Select(s => new Product { ProductId = s, Title = s, Price = "1.99 USD", Type = itemType }).ToList());

        // The purchase screen is Google Play's; here the user backs out of it.
        public void BuyProduct(Product product)
        {
            Host.Emit("intent", "billing buy " + product?.ProductId);
            if (product != null && Store.Owns(product.ProductId))
                Host.Post(() => BuyProductError?.Invoke(7, product.ProductId));
            else
                Host.Post(() => OnUserCanceled?.Invoke());
        }

        public IList<Purchase> GetPurchases(string itemType) => Store.Owned().Select(s => new Purchase { ProductId = s, OrderId = "test-" + s, PurchaseToken = "test-" + s }).ToList();

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data) { }
    }

    public class InAppBillingServiceConnection : IDisposable
    {
        public InAppBillingServiceConnection(Context activity, string publicKey) { }

        public event Action OnConnected;
        public event Action OnDisconnected;
        public event Action<InAppBillingErrorType, string> OnInAppBillingError;

        public bool Connected { get; private set; }
        public InAppBillingHandler BillingHandler { get; private set; }

        public void Connect()
        {
            Host.Post(() =>
            {
                if (Connected)
                    return;
                Connected = true;
                BillingHandler = new InAppBillingHandler();
                OnConnected?.Invoke();
            });
        }

        public void Disconnect()
        {
            if (!Connected)
                return;
            Connected = false;
            OnDisconnected?.Invoke();
            BillingHandler = null;
        }

        public void Dispose() => Disconnect();
    }
}
