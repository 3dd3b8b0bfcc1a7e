// Billing stand-in: the Google Play billing the app would use is not in the tree, so this class
// answers as the store would for a player who never pays. Product data comes from the plain price
// table below; every purchase ends unpaid (as if cancelled) unless a test's own call set
// TestPurchases to approve that SKU. Nothing else may set it. The device prints each purchase as
// "billing: buy <sku>: unpaid" (or ": paid").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Gardaria.Core.Messages;
using Gardaria.Core.Purchases;
using TinyIoC;

namespace Gardaria.Games.Google
{
    public class GooglePlayInAppPurchases : IInAppPurchases
    {
        /// <summary>
        /// Test hook, set only by tests: returns true for a SKU the test pays for. Null (the
        /// default) means every purchase is left unpaid.
        /// </summary>
        public static Func<string, bool> TestPurchases { get; set; }

        /// <summary>
        /// Prices by the end of the SKU (sku_pro_version, sku_coins_*, sku_levels).
        /// </summary>
        private static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
        {
            { ".pro", "$2.99" },
            { ".coins.small", "$0.99" },
            { ".coins.medium", "$1.99" },
            { ".coins.large", "$4.99" },
            { ".level", "$0.99" },
        };

        private readonly List<InAppReceipt> _owned = new List<InAppReceipt>();

        public Task<InAppProduct[]> GetInAppProduct(params string[] sku)
        {
            var products = (sku ?? new string[0])
                .Where(s => !string.IsNullOrEmpty(s))
                .Select(s => new { Sku = s, Price = Prices.FirstOrDefault(p => s.ToLowerInvariant().Contains(p.Key)).Value })
                .Where(p => p.Price != null)
                .Select(p => new InAppProduct(p.Sku, null, p.Sku, p.Price))
                .ToArray();
            return Task.FromResult(products);
        }

        public void Buy(InAppProduct product)
        {
            if (product?.Sku == null)
            {
                return;
            }
            var paid = TestPurchases?.Invoke(product.Sku) ?? false;
            // The store's purchase screen is shown to the player as the device prints it.
            AndroidHost.Platform.Emit("billing", "buy " + product.Sku + (paid ? ": paid" : ": unpaid"));
            if (!paid)
            {
                return;
            }
            var receipt = new InAppReceipt(product.Sku, "test-" + Guid.NewGuid().ToString("N"));
            lock (_owned)
            {
                _owned.Add(receipt);
            }
            TinyIoCContainer.Messenger.PublishAsync(new PurchaseReceivedMessage(this, receipt));
        }

        public Task<InAppReceipt[]> GetPurchases()
        {
            lock (_owned)
            {
                return Task.FromResult(_owned.ToArray());
            }
        }

        public void ConsumePurchase(string sku, string token)
        {
            lock (_owned)
            {
                _owned.RemoveAll(r => r.Sku == sku && r.Receipt == token);
            }
        }

        public Task<bool> RestoreProducts()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// The real billing flow returns through the activity; the stand-in starts no activity.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }
    }
}
