/*
 * Wraps the Xamarin.InAppBilling service connection behind the Core IInAppPurchases interface.
 * Each callback-style operation builds an action that either runs at once or, when not connected,
 * is stored as the pending connect action along with the caller's error callback before Connect is
 * called. ServiceConnection_OnConnected then attaches the billing handler events and runs that
 * pending action. Purchase outcomes arrive later through handler events and go to the one-shot
 * callbacks that BuyProduct stores. The Task-based members adapt those callbacks through
 * TaskCompletionSource and resolve to empty arrays instead of faulting.
 */
using Android.App;
using Android.Content;
using Gardaria.Commons.Log;
using Gardaria.Core.Purchases;
using Gardaria.MobiDic.Droid;
using Gardaria.MobiDic.Droid.AutoBuild;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardaria.Core.Messages;
using TinyIoC;
using Xamarin.InAppBilling;

namespace Gardaria.MobiDic.CommonShared.Android
{
    /// <summary>
    /// One instance owns one service connection, and it holds at most one pending action and one
    /// pair of purchase callbacks at a time.
    /// </summary>
    public class AndroidInAppPurchases : IInAppPurchases, IDisposable
    {
        #region Fields & properties
        private readonly Activity _activity;
        private InAppBillingServiceConnection _serviceConnection;
        /// <summary>
        /// Set by GetInAppProduct, BuyProduct or GetPurchasedProducts while disconnected, and
        /// cleared after it runs or when a billing error occurs.
        /// </summary>
        private Action _onServiceConnected;
        /// <summary>
        /// Gets the message of a connection error; it is cleared on both success and error, so each
        /// failure callback is called at most once.
        /// </summary>
        private Action<string> _onServiceFailed;
        /// <summary>
        /// Set only inside BuyProduct's action; every purchase outcome handler except failed
        /// validation clears this pair.
        /// </summary>
        private Action _onProductPurchased;
        private Action<string> _onProductPurchasedError;

        /// <summary>
        /// Read through AndroidAppConfig on each access; only the constructor uses it.
        /// </summary>
        private string PublicKey => AndroidAppConfig.GetInAppKey();
        #endregion

        #region Constructor
        public AndroidInAppPurchases(Activity activity)
        {
            _activity = activity;
            // MainActivity keeps this reference so it can forward OnActivityResult into the
            // billing handler.
            if (_activity is MainActivity)
                ((MainActivity)_activity).AndroidInAppPurchases = this;

            // The constructor only wires events and does not connect, so the first operation or an
            // explicit Connect call opens the connection.
            _serviceConnection = new InAppBillingServiceConnection(_activity, PublicKey);
            _serviceConnection.OnConnected += ServiceConnection_OnConnected;
            _serviceConnection.OnDisconnected += ServiceConnection_OnDisconnected;
            _serviceConnection.OnInAppBillingError += ServiceConnection_OnInAppBillingError;
        }

        /// <summary>
        /// Callbacks are one-shot: both are cleared after success so a later purchase event cannot
        /// reuse them.
        /// </summary>
        private void BillingHandler_OnProductPurchased(int response, Purchase purchase, string purchaseData, string purchaseSignature)
        {
            if (_onProductPurchased != null)
            {
                _onProductPurchased();
                this._onProductPurchased = null;
                this._onProductPurchasedError = null;
            }
        }

        private void BillingHandler_OnUserCanceled()
        {
            if (_onProductPurchasedError != null)
                _onProductPurchasedError("The user canceled the transaction.");
            this._onProductPurchased = null;
            this._onProductPurchasedError = null;
        }

        private void ServiceConnection_OnConnected()
        {
            // Handler events are attached only once connected, because BillingHandler is available
            // from then on; OnDisconnected detaches them.
            _serviceConnection.BillingHandler.BuyProductError += BillingHandler_BuyProductError;
            _serviceConnection.BillingHandler.OnProductPurchased += BillingHandler_OnProductPurchased;
            _serviceConnection.BillingHandler.OnProductPurchasedError += BillingHandler_OnProductPurchasedError;
            _serviceConnection.BillingHandler.OnGetProductsError += BillingHandler_OnGetProductsError;
            _serviceConnection.BillingHandler.InAppBillingProcesingError += BillingHandler_InAppBillingProcesingError;
            _serviceConnection.BillingHandler.OnPurchaseFailedValidation += BillingHandler_OnPurchaseFailedValidation;
            _serviceConnection.BillingHandler.OnUserCanceled += BillingHandler_OnUserCanceled;

            // Runs the action queued while the connection was being made, then clears both pending
            // callbacks.
            if (_onServiceConnected != null)
            {
                _onServiceConnected();
                this._onServiceConnected = null;
            }
            // Cleared even when no action was pending, so a later billing error cannot reach an
            // onError from an earlier call.
            this._onServiceFailed = null;
        }

        /// <summary>
        /// Only logs; the purchase callbacks stay set, so a pending BuyProduct caller gets no reply
        /// from this event.
        /// </summary>
        void BillingHandler_OnPurchaseFailedValidation(Purchase purchase, string purchaseData, string purchaseSignature)
        {
            Logger.Error("BillingHandler_OnPurchaseFailedValidation: purchaseData=" + purchaseData + ", purchaseSignature=" + purchaseSignature);
        }

        /// <summary>
        /// Logs only, with no callback and no state change.
        /// </summary>
        void BillingHandler_InAppBillingProcesingError(string message)
        {
            Logger.Error("BillingHandler_InAppBillingProcesingError: " + message);
        }

        /// <summary>
        /// Logs only; GetInAppProduct reports its own failure through the empty-result branch.
        /// </summary>
        void BillingHandler_OnGetProductsError(int responseCode, global::Android.OS.Bundle ownedItems)
        {
            Logger.Error("BillingHandler_OnGetProductsError: " + responseCode);
        }

        /// <summary>
        /// Both callbacks are cleared even when no error callback was given, which ends the current
        /// purchase attempt.
        /// </summary>
        void BillingHandler_BuyProductError(int responseCode, string sku)
        {
            Logger.Error("BillingHandler_BuyProductError: " + responseCode + " sku: " + sku);
            if (_onProductPurchasedError != null)
            {
                // Response code 7 is already owned and 1 is user canceled, per the Play Billing
                // response codes; everything else maps to a generic message.
                if (responseCode == 7) _onProductPurchasedError("The user already owns the given item.");
                else if (responseCode == 1) _onProductPurchasedError("The user canceled the transaction.");
                else _onProductPurchasedError("An error occurred during an API action.");
            }

            this._onProductPurchased = null;
            this._onProductPurchasedError = null;
        }

        /// <summary>
        /// Uses the same code-to-message mapping and one-shot clearing as BuyProductError.
        /// </summary>
        void BillingHandler_OnProductPurchasedError(int responseCode, string sku)
        {
            Logger.Error("BillingHandler_OnProductPurchasedError: " + responseCode + " sku: " + sku);
            if (_onProductPurchasedError != null)
            {
                if (responseCode == 7) _onProductPurchasedError("The user already owns the given item.");
                else if (responseCode == 1) _onProductPurchasedError("The user canceled the transaction.");
                else _onProductPurchasedError("An error occurred during an API action.");
            }

            this._onProductPurchased = null;
            this._onProductPurchasedError = null;
        }

        /// <summary>
        /// On a connection error the pending connect action is dropped and the connection closed;
        /// exceptions inside are swallowed so the log still runs.
        /// </summary>
        private void ServiceConnection_OnInAppBillingError(InAppBillingErrorType error, string message)
        {
            try
            {
                if (_onServiceFailed != null)
                {
                    // message is reassigned here, so the log call below also gets the shortened
                    // text when a failure callback exists.
                    message = message.Replace("com.gardaria.wordhub", "Wordhub");
                    _onServiceFailed(message);
                }
                this._onServiceConnected = null;
                this._onServiceFailed = null;
                // Dropping the connection lets the next operation call Connect again and start
                // fresh.
                _serviceConnection.Disconnect();
            }
            catch { }
            Logger.Error(message);
        }

        private void ServiceConnection_OnDisconnected()
        {
            // The handler is detached from only if it exists, since a connection that never
            // succeeded may have none.
            if (_serviceConnection.BillingHandler != null)
            {
                _serviceConnection.BillingHandler.BuyProductError -= BillingHandler_BuyProductError;
                _serviceConnection.BillingHandler.OnProductPurchased -= BillingHandler_OnProductPurchased;
                _serviceConnection.BillingHandler.OnProductPurchasedError -= BillingHandler_OnProductPurchasedError;
                _serviceConnection.BillingHandler.OnGetProductsError -= BillingHandler_OnGetProductsError;
                _serviceConnection.BillingHandler.InAppBillingProcesingError -= BillingHandler_InAppBillingProcesingError;
                _serviceConnection.BillingHandler.OnPurchaseFailedValidation -= BillingHandler_OnPurchaseFailedValidation;
                _serviceConnection.BillingHandler.OnUserCanceled -= BillingHandler_OnUserCanceled;
            }
        }
        #endregion
        #region Methods

        public void GetInAppProduct(string sku, Action<InAppProduct> onComplete, Action<string> onError = null)
        {
            var skuList = new List<string> { sku };

            // The product query runs either immediately or after connection; an empty result or
            // missing onComplete routes to onError.
            Action getProductAction = async () =>
            {
                // Only the first returned product is passed to onComplete, although the query is
                // made with a list.
                IList<Product> list = await _serviceConnection.BillingHandler.QueryInventoryAsync(skuList, ItemType.InApp);

                if (onComplete != null && list != null && list.Count > 0)
                    onComplete(CreateProduct(list[0]));
                else if (onError != null)
                    onError("The requested item is unavailable for purchase.");
            };

            // Connected is checked on each call, so a dropped connection is reopened by the next
            // operation.
            if (!_serviceConnection.Connected)
            {
                // Only one pending action is held; a second call before connection replaces the
                // first.
                _onServiceConnected = getProductAction;
                this._onServiceFailed = onError;
                _serviceConnection.Connect();
            }
            else
                getProductAction();
        }

        public void BuyProduct(InAppProduct product, Action<bool> onComplete, Action<string> onError = null)
        {
            // The result callbacks are set before BuyProduct starts the flow, since the handler
            // events may fire from OnActivityResult.
            Action buyProductAction = () =>
            {
                // onComplete is always passed true; a failure goes through onError instead.
                _onProductPurchased = () =>
                {
                    onComplete(true);
                };

                _onProductPurchasedError = (msg) =>
                {
                    if (onError != null)
                        onError(msg);
                };
                // NativeProduct is the Product stored by CreateProduct, and the cast recovers it
                // for the billing handler.
                _serviceConnection.BillingHandler.BuyProduct(product.NativeProduct as Product);
            };

            // A buy requested while disconnected replaces any other pending action, for example a
            // product query made just before.
            if (!_serviceConnection.Connected)
            {
                _onServiceConnected = buyProductAction;
                this._onServiceFailed = onError;
                _serviceConnection.Connect();
            }
            else
                buyProductAction();
        }

        public void GetPurchasedProducts(Action<IList<string>> onComplete, Action<string> onError = null)
        {
            Action getPurchasedProductsAction = () =>
            {
                // GetPurchases is called synchronously, unlike the product query, which is
                // awaited.
                var purchases = _serviceConnection.BillingHandler.GetPurchases(ItemType.InApp);
                // Returns product ids only; purchases of other item types are not included.
                onComplete(purchases.Select(x => x.ProductId).ToList());
            };

            if (!_serviceConnection.Connected)
            {
                _onServiceConnected = getPurchasedProductsAction;
                this._onServiceFailed = onError;
                _serviceConnection.Connect();
            }
            else
                getPurchasedProductsAction();
        }

        /// <summary>
        /// Connected is checked first so a second Connect is not started on a live connection.
        /// </summary>
        public void Connect()
        {
            if (!_serviceConnection.Connected)
                _serviceConnection.Connect();
        }

        /// <summary>
        /// Disconnect is only called when connected, so a repeated call does nothing.
        /// </summary>
        public void Disconnect()
        {
            if (_serviceConnection.Connected)
                _serviceConnection.Disconnect();
        }

        /// <summary>
        /// Before the first successful connection BillingHandler is absent and the activity result
        /// is ignored.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (_serviceConnection.BillingHandler != null)
                _serviceConnection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// The native Product is kept in the InAppProduct so BuyProduct can pass it back to the
        /// billing handler.
        /// </summary>
        private static InAppProduct CreateProduct(Product nativeProduct)
        {
            return new InAppProduct(nativeProduct.ProductId, nativeProduct, nativeProduct.Title, nativeProduct.Price);
        }
        #endregion

        /// <summary>
        /// Does nothing; neither callback is ever called.
        /// </summary>
        public void RestoreProduct(InAppProduct product, Action<bool> onComplete, Action<string> onError = null)
        {

        }

        #region IInAppPurchases (the callback methods above, as Core asks for them)
        /// <summary>
        /// Only the first sku is queried: a call with "a" and "b" yields at most the product for
        /// "a". An empty sku array queries a null id.
        /// </summary>
        public Task<InAppProduct[]> GetInAppProduct(params string[] sku)
        {
            var result = new TaskCompletionSource<InAppProduct[]>();
            // Any error, including a connection failure, resolves the task to an empty array, so
            // awaiting callers get no exception.
            GetInAppProduct(sku.FirstOrDefault(), p => result.TrySetResult(new[] { p }), e => result.TrySetResult(new InAppProduct[0]));
            return result.Task;
        }

        public void Buy(InAppProduct product)
        {
            // The receipt carries only the sku with a null second value, and errors are only
            // logged, so callers of Buy learn of success only through the published message.
            BuyProduct(product, done => TinyIoCContainer.Messenger.Publish(new PurchaseReceivedMessage(this, new InAppReceipt(product.Sku, null))), e => Logger.Error("Buy " + product.Sku + ": " + e));
        }

        public Task<InAppReceipt[]> GetPurchases()
        {
            var result = new TaskCompletionSource<InAppReceipt[]>();
            // Each product id becomes a receipt with a null second value; a failure yields an
            // empty array instead of a faulted task.
            GetPurchasedProducts(skus => result.TrySetResult(skus.Select(s => new InAppReceipt(s, null)).ToArray()), e => result.TrySetResult(new InAppReceipt[0]));
            return result.Task;
        }

        public void ConsumePurchase(string sku, string token)
        {
        }

        // Owned products come with GetPurchases; there is nothing to restore first.
        public Task<bool> RestoreProducts()
        {
            // Completes at once and always reports true.
            return Task.FromResult(true);
        }
        #endregion

        /// <summary>
        /// The field is set to null after disposal, so a second Dispose does nothing; any later
        /// operation would dereference the null connection.
        /// </summary>
        public void Dispose()
        {
            if (_serviceConnection != null)
            {
                _serviceConnection.Dispose();
                _serviceConnection = null;
            }
        }
    }
}
