/*
 * Drives the coins dialog: it shows the player's balance, loads prices for three coin packs from
 * the in-app store, offers social sharing for free coins and publishes purchase requests. OnShow
 * subscribes to coin balance and share status messages directly on the messenger, not through
 * BaseViewModel.Subscribe, so only OnDismissedInternal disposes them. Prices start as "?" and are
 * filled in by the store's OnComplete callback, which also stores the products that are later sent
 * with purchase requests.
 */
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Core.Messages;
using Gardaria.Core.Purchases;
using Gardaria.Games.ViewModel.Buttons;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using System;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Dialogs
{
    public class CoinsDialogViewModel : BaseDialogViewModel
    {
        private TinyMessenger.TinyMessageSubscriptionToken _subscription;
        private TinyMessenger.TinyMessageSubscriptionToken _subscriptionShareStatusChanged;
        private InAppProduct _coinsSmall;
        private InAppProduct _coinsMedium;
        private InAppProduct _coinsLarge;

        public CoinsDialogViewModel()
        {
            GetFreeCoinsText1 = GardariaResources.Current.GetString("coins_get_free_1", GardariaResources.Current.GetImg(GardariaResources.Images.Coin));
            GetFreeCoinsText2 = GardariaResources.Current.GetString("coins_get_free_2", GardariaResources.Current.GetImg(GardariaResources.Images.Coin));
            // Both button sets share one handler; the instant set also hides the native share
            // button.
            SocialButtons = new SocialButtonsViewModel(OnShareAction)
            {
                YahooVisible = false,
                TfdVisible = false
            };
            InstantSocialButtons = new SocialButtonsViewModel(OnShareAction)
            {
                YahooVisible = false,
                TfdVisible = false,
                NativeVisible = false
            };
        }
        public string AvatarUrl { get; private set; }

        public Android.Graphics.Drawables.Drawable DefaultAvatar
        {
            get
            {
                return GardariaResources.Current.GetImageSource(GardariaResources.Images.DefaultLargeAvatar);
            }
        }
        public string CoinsCounter { get; private set; }
        public string Title { get; private set; }
        public string PriceSmall { get; private set; }
        public string PriceMedium { get; private set; }
        public string PriceLarge { get; private set; }
        public string GetFreeCoinsText1 { get; set; }
        public string GetFreeCoinsText2 { get; set; }
        public SocialButtonsViewModel SocialButtons { get; }
        public SocialButtonsViewModel InstantSocialButtons { get; }

        /// <summary>
        /// Shares with no object, which the helper turns into a plain untargeted invite for the
        /// chosen network.
        /// </summary>
        void OnShareAction(Gardaria.Connect.SocialNetworks socialNetwork)
        {
            Gardaria.Games.MessengerSharingHelper.Share(TinyIoC.TinyIoCContainer.Messenger, this, socialNetwork);
        }

        public override void OnShow()
        {
            if (_subscription == null)
            {
                // The null checks stop a second OnShow without a dismissal from subscribing twice;
                // OnDismissedInternal nulls the fields so the next show subscribes again.
                _subscription = TinyIoC.TinyIoCContainer.Messenger.Subscribe<CoinsChangedMessage>(CoinsReceived);
            }
            if (_subscriptionShareStatusChanged == null)
            {
                _subscriptionShareStatusChanged = TinyIoC.TinyIoCContainer.Messenger.Subscribe<ShareStatusChangedMessage>(ShareStatusReceived);
            }

            // Without signed-in player info, AvatarUrl falls back to the identifier of the default
            // large avatar image.
            AvatarUrl = ((PlayerInfo)Gardaria.Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo)?.AvatarUrl ?? GardariaResources.Images.DefaultLargeAvatar;
            CoinsCounter = AppEnvironment.PlayerData.Coins.ToString();
            Title = GardariaResources.Current.GetString("coins_title", CoinsCounter);
            // Prices reset to "?" on every show until the store replies.
            PriceMedium = PriceLarge = PriceSmall = "?";

            // Asks the store for the three coin SKUs named in the resources; OnComplete receives
            // the products.
            TinyIoCContainer.Current.Resolve<InAppStore>().GetInAppProduct(new [] { GardariaResources.Current.GetString("sku_coins_small"), GardariaResources.Current.GetString("sku_coins_medium"), GardariaResources.Current.GetString("sku_coins_large") }, OnComplete);
            InstantSocialButtons.SetShareButtons(AppEnvironment.PlayerData.AvailableShareStatuses);
            
            OnObjectChanged();
        }

        /// <summary>
        /// Updates the counter and the title, which embeds the counter, from the new balance
        /// carried in the message.
        /// </summary>
        void CoinsReceived(CoinsChangedMessage obj)
        {
            CoinsCounter = obj.Content.ToString();
            Title = GardariaResources.Current.GetString("coins_title", CoinsCounter);
            OnObjectChanged();
        }

        void ShareStatusReceived(ShareStatusChangedMessage shareStatusChangedMessage)
        {
            // The button update and the notification run together on the UI thread.
            Gardaria.CommonShared.DeviceHelper.RunOnUiThread(() =>
            {
                InstantSocialButtons.SetShareButtons(shareStatusChangedMessage.Content);
                OnObjectChanged();
            });
        }

        protected override void OnDismissedInternal()
        {
            _subscription?.Dispose();
            _subscription = null;
            _subscriptionShareStatusChanged?.Dispose();
            _subscriptionShareStatusChanged = null;
        }

        private void OnComplete(InAppProduct[] inAppProducts)
        {
            // SKUs are matched case-insensitively by lowercasing both sides, so "ABC" matches
            // "abc". Products with other SKUs are ignored, and a null array leaves the prices
            // unchanged but still sends a notification.
            if (inAppProducts != null)
            {
                foreach (var inAppProduct in inAppProducts)
                {
                    if (inAppProduct.Sku.ToLower() == GardariaResources.Current.GetString("sku_coins_small").ToLower())
                    {
                        _coinsSmall = inAppProduct;
                        PriceSmall = inAppProduct.Price;
                    }
                    else if (inAppProduct.Sku.ToLower() == GardariaResources.Current.GetString("sku_coins_medium").ToLower())
                    {
                        _coinsMedium = inAppProduct;
                        PriceMedium = inAppProduct.Price;
                    }
                    else if (inAppProduct.Sku.ToLower() == GardariaResources.Current.GetString("sku_coins_large").ToLower())
                    {
                        _coinsLarge = inAppProduct;
                        PriceLarge = inAppProduct.Price;
                    }
                }
            }
            OnObjectChanged();
        }

        /// <summary>
        /// Each pack's product field stays null until OnComplete has matched its SKU, so a purchase
        /// requested before then sends a null product.
        /// </summary>
        public void BuyCoinsLarge()
        {
            TinyIoCContainer.Messenger.PublishAsync(new PurchaseRequestMessage(this, _coinsLarge));
        }

        public void BuyCoinsMedium()
        {
            TinyIoCContainer.Messenger.PublishAsync(new PurchaseRequestMessage(this, _coinsMedium));
        }

        public void BuyCoinsSmall()
        {
            TinyIoCContainer.Messenger.PublishAsync(new PurchaseRequestMessage(this, _coinsSmall));
        }
    }
}
