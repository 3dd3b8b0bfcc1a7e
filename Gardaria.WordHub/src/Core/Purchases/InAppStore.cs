/*
 * Links purchase messages to the platform IInAppPurchases service. The constructor subscribes
 * purchase requests to Buy and received purchases to ProcessPurchase. CheckPurchasedProducts and
 * Restore feed purchases already owned through that same path. ProcessPurchase submits each
 * receipt to the authorization manager and sets pro status for the pro SKU. When the server
 * returns player info, it consumes the purchase, updates the player and sends a completion
 * message.
 */
using System;
using System.Threading.Tasks;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using Gardaria.WordHub.Common;

namespace Gardaria.Core.Purchases {

    public class InAppStore {
        private readonly IInAppPurchases _inAppPurchases;

        /// <summary>
        /// Resolved from the container on every read rather than cached here.
        /// </summary>
        public static InAppStore Current {
            get { return TinyIoC.TinyIoCContainer.Current.Resolve<InAppStore>(); }
        }

        public InAppStore(IInAppPurchases inAppPurchases) {
            _inAppPurchases = inAppPurchases;

            MessageManager.Subscribe<PurchaseRequestMessage>(
                msg => Buy(msg.Content));
            MessageManager.Subscribe<PurchaseReceivedMessage>(
                msg => ProcessPurchase(msg.Content));
        }

        private void OnPurchaseReceived(PurchaseReceivedMessage obj) {
            ProcessPurchase(obj.Content);
        }

        public async Task CheckPurchasedProducts() {
            // With no signed-in player, nothing is queried or processed.
            if(Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo == null) {
                return;
            }

            InAppReceipt[] purchases = await _inAppPurchases.GetPurchases();

            if(purchases == null) {
                return;
            }

            // ProcessPurchase is async void, so each call returns at its first await. This method
            // therefore finishes without waiting for the receipts to be submitted.
            foreach(InAppReceipt receipt in purchases) {
                ProcessPurchase(receipt);
            }
        }

        public async Task Restore() {
            bool result = await _inAppPurchases.RestoreProducts();
            if (result) {
                await CheckPurchasedProducts();
            }
        }

        public void PurchaseLevel(string lang, int level) {
            // The SKU is read from the sku_levels resource with the level number as argument.
            var skus = GardariaResources.Current.GetString("sku_levels", level);
            Buy(new InAppProduct(skus));
        }

        /// <summary>
        /// async void, so the caller cannot await it; onComplete runs once the product query
        /// finishes.
        /// </summary>
        public async void GetInAppProduct(string[] skus, Action<InAppProduct[]> onComplete) {
            var result = await _inAppPurchases.GetInAppProduct(skus);
            onComplete(result);
        }

        private void Buy(InAppProduct inAppProduct) {
            if(Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo == null) {
                return;
            }

            _inAppPurchases.Buy(inAppProduct);
        }

        private async void ProcessPurchase(InAppReceipt inAppReceipt) {
            var playerInfo = await Core.Infrastructure.AuthorizationManager.SubmitInAppPurchase(inAppReceipt);

            // Only the resource value is lower-cased, so a receipt SKU matches only if it is
            // already lower case.
            string proSku = GardariaResources.Current.GetString("sku_pro_version").ToLower();
            if (inAppReceipt.Sku == proSku) {
                // Pro status is set before the null check below, so it applies even when the
                // server submission returned no player info.
                AppEnvironment.Current.SetPro(true);
                AppEnvironment.PlayerData.RefreshPremiumStatus();
            }

            if(playerInfo == null) {
                return;
            }

            // Consumption happens only after the server returned player info; a failed submission
            // leaves the purchase unconsumed.
            _inAppPurchases.ConsumePurchase(inAppReceipt.Sku, inAppReceipt.Receipt);

            Core.Infrastructure.AuthorizationManager.Update(playerInfo);

            MessageManager.Send(new PurchaseCompletedMessage(this, inAppReceipt.Receipt));
        }
    }
}
