/*
 * Sells the pro version, either for money through the in-app store or for coins, and offers a
 * trial switch. When the view appears, Update reads the player data to set the buttons and the
 * switch. Unless the player is pro and not in trial, it queries the store for the pro SKU, whose
 * answer reaches SetProduct; for such pro players it returns to the menu instead. A
 * ProChangedMessage subscription, held while the view is shown, runs Update again. A money
 * purchase disables every control, publishes a purchase request and returns to the menu once a
 * purchase-completed message arrives.
 */
using System;
using Gardaria.CommonShared;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using Gardaria.Core.Purchases;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;
using ActionButtonViewModel = Gardaria.Games.WordHub.ViewModel.ActionButtonViewModel;

namespace Gardaria.Games.ViewModel.Screens
{
    public class StoreViewModel : BaseNavigatingViewModel, IDisposable
    {
        /// <summary>
        /// Coin prices: 150 for the pro version, and at least 1 coin is needed to enable the trial
        /// switch.
        /// </summary>
        private const int CoinsForPro = 150;
        private const int CoinsForProTrial = 1;
        private readonly WordHubGameFlow _gameFlow;
        private TinyMessenger.TinyMessageSubscriptionToken _subscriptionOnCompleted;
        private TinyMessenger.TinyMessageSubscriptionToken _subscription;
        private InAppProduct _proVersionProduct;

        public StoreViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
            ProductTitle = GardariaResources.Current.GetString("store_title");
            ProductDescription = GardariaResources.Current.GetString("store_description");
            TrialTitle = GardariaResources.Current.GetString("store_trial");
            TrialDescription = GardariaResources.Current.GetString("store_trial_description");
            TrialCost = GardariaResources.Current.GetString("store_trial_cost", 
                GardariaResources.Current.GetImg(GardariaResources.Images.Coin));
            // The money button shows "?" until SetProduct supplies the store price; Update keeps
            // it disabled until then.
            BuyForMoneyButton = new ActionButtonViewModel
            {
                ButtonType = ActionButtonViewModel.ActionButtonType.Action,
                Title = "?",
                ClickCommand = OnBuyButton
            };
            // The title is the coin image markup followed by 150.
            BuyForCoinsButton = new ActionButtonViewModel
            {
                ButtonType = ActionButtonViewModel.ActionButtonType.Coins,
                Title = GardariaResources.Current.GetImg(GardariaResources.Images.Coin) + CoinsForPro,
                 ClickCommand = OnBuyForCoinsButton
            };
        }
        public string TrialCost { get; }

        public string TrialDescription { get; }

        public string TrialTitle { get; }

        public string ProductTitle { get; }

        public string ProductDescription { get; }

        public ActionButtonViewModel BuyForMoneyButton { get; }

        public ActionButtonViewModel BuyForCoinsButton { get; }
        public bool TrialOn { get; set; }
        public bool TrialSwitchEnabled { get; set; }

        private void ProChangedMessageReceived(ProChangedMessage proChangedMessage)
        {
            Update();
            OnObjectChanged();
        }

        /// <summary>
        /// With enough coins, the loading indicator covers the pro purchase; with fewer, the coins
        /// dialog opens instead.
        /// </summary>
        private async void OnBuyForCoinsButton()
        {
            if (AppEnvironment.PlayerData.Coins >= CoinsForPro)
            {
                _gameFlow.ViewManager.IsLoading = true;
                await Core.Infrastructure.AuthorizationManager.BuyProForCoins();
                _gameFlow.ViewManager.IsLoading = false;
            }
            else
            {
                _gameFlow.ShowDialog<CoinsDialogViewModel>();
            }
            OnObjectChanged();
        }

        /// <summary>
        /// Ignored until a product has arrived. The token is captured by the closure, so the
        /// subscription removes itself on the first completed purchase and then shows the menu
        /// through RunOnUiThread. The controls stay disabled until Update runs again.
        /// </summary>
        private void OnBuyButton()
        {
            if (_proVersionProduct == null) return;
            BuyForCoinsButton.IsEnabled = BuyForMoneyButton.IsEnabled = TrialSwitchEnabled = false;
            OnObjectChanged();
            TinyMessenger.TinyMessageSubscriptionToken subscrToken = null;
            subscrToken = Subscribe<PurchaseCompletedMessage>(msg =>
            {
                Unsubscribe(subscrToken);
                DeviceHelper.RunOnUiThread(_gameFlow.ShowMenu);
            });
            TinyIoCContainer.Messenger.PublishAsync(new PurchaseRequestMessage(this, _proVersionProduct));
        }

        public override void ViewWillAppear()
        {
            Update();
            // Subscribes only once while the view is visible, even if it appears again before
            // disappearing.
            if (_subscription == null)
            {
                _subscription =
                    Subscribe<ProChangedMessage>(ProChangedMessageReceived);
            }
        }

        private void Update()
        {
            BuyForMoneyButton.IsEnabled = false;
            BuyForCoinsButton.IsEnabled = true;
            // The switch is enabled with at least 1 coin, or while a trial is on so that it can be
            // turned off: 0 coins with the trial on still enables it.
            TrialSwitchEnabled = AppEnvironment.PlayerData.Coins >= CoinsForProTrial || AppEnvironment.PlayerData.TrialOn;
            // Set before the product query, whose answer shows this state on the switch.
            TrialOn = AppEnvironment.PlayerData.TrialOn;
            // A pro player who is in trial still gets the store query, so the purchase stays
            // available.
            if (AppEnvironment.PlayerData.TrialOn || !AppEnvironment.PlayerData.IsPro)
            {
                var inAppStore = TinyIoCContainer.Current.Resolve<InAppStore>();
                inAppStore.GetInAppProduct(new[] {GardariaResources.Current.GetString("sku_pro_version")}, SetProduct);
            }
            else
            {
                BuyForMoneyButton.IsEnabled = false;
                BuyForCoinsButton.IsEnabled = false;
                TrialSwitchEnabled = false;
                _gameFlow.ShowMenu();
            }
            // Loading is cleared here even when the store query has not answered yet.
            _gameFlow.ViewManager.IsLoading = false;
        }

        public override void ViewDidDisappear()
        {
            Unsubscribe(_subscription);
            _subscription = null;
        }

        /// <summary>
        /// The loading indicator covers the trial change; the buttons are refreshed only if a
        /// ProChangedMessage follows.
        /// </summary>
        public async void SetTrial(bool on)
        {
            _gameFlow.ViewManager.IsLoading = true;
            await Core.Infrastructure.AuthorizationManager.SetTrial(on);
            _gameFlow.ViewManager.IsLoading = false;
        }

        /// <summary>
        /// Uses only the first product and keeps it for OnBuyButton; a null answer resets the
        /// button to "?" and disables it.
        /// </summary>
        private void SetProduct(InAppProduct[] products)
        {
            if (products != null)
            {
                BuyForMoneyButton.Title = products[0].Price;
                BuyForMoneyButton.IsEnabled = true;
                _proVersionProduct = products[0];
            }
            else
            {
                BuyForMoneyButton.Title = "?";
                BuyForMoneyButton.IsEnabled = false;
            }
            OnObjectChanged();
            _gameFlow.ViewManager.IsLoading = false;
        }
    }
}
