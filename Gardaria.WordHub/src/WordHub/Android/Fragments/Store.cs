/*
 * Store page that shows a product's title and description, trial information, a trial toggle, and
 * buy buttons for money and for coins. It implements Html.IImageGetter, so the HTML strings for
 * the trial cost and the coin button title can embed images from GardariaResources, each sized
 * 20dp square. The buttons and toggle are disabled whenever the view is created or returned again,
 * and after any buy click. Only ViewModel_ObjectChanged turns them back on, by copying the view
 * model's enabled flags, titles, trial cost and toggle state. Dispose unhooks the handlers and
 * disposes the views.
 */
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;

using Gardaria.Core.Purchases;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Common;

namespace Gardaria.WordHub.Android.Fragments
{
    /// <summary>
    /// Store.
    /// </summary>
    public class Store : BaseFragment<StoreViewModel>, Html.IImageGetter
    {
        private global::Android.Views.View _view;
        private TextView _storeProductTitle;
        private TextView _storeDescription;
        private TextView _storeTrialCost;
        private ToggleButton _storeTrialSwitch;
        InAppProduct _product;
        private Button _buttonBuyForMoney;
        private Button _buttonBuyForCoins;

        private TextView _trialDescriptionTextView;
        private TextView _trialCostTextView;
        private TextView _trialTitleTextView;

        public Store()
        {
        }

        protected Store(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A reused view goes back to disabled controls until the view model's next change
            // notification turns them on again.
            if (_view != null)
            {
                SetEnabledButtons(false);
                return _view;
            }
            _view = inflater.Inflate(Resource.Layout.StorePage, container, false);
            _storeProductTitle = _view.FindViewById<TextView>(Resource.Id.store_product_title);
            _storeDescription = _view.FindViewById<TextView>(Resource.Id.store_description);
            _trialTitleTextView = _view.FindViewById<TextView>(Resource.Id.store_trial_title);
            _trialCostTextView = _view.FindViewById<TextView>(Resource.Id.store_trial_cost);
            _trialDescriptionTextView = _view.FindViewById<TextView>(Resource.Id.store_trial_cost);
            _buttonBuyForMoney = _view.FindViewById<Button>(Resource.Id.store_btn_buy);
            _buttonBuyForMoney.Click += BuyForMoneyButton_Click;
            _buttonBuyForCoins = _view.FindViewById<Button>(Resource.Id.store_btn_buy_coins);
            _buttonBuyForCoins.Click += BuyForCoinsButton_Click;
            _storeTrialSwitch = _view.FindViewById<ToggleButton>(Resource.Id.store_trial_switch);
            _storeTrialSwitch.CheckedChange += StoreTrialSwitch_CheckedChange;
            _storeProductTitle.Text = ViewModel.ProductTitle;
            _storeDescription.Text = ViewModel.ProductDescription;
            _trialTitleTextView.Text = ViewModel.TrialTitle;
            _trialDescriptionTextView.Text = ViewModel.TrialDescription;
            // Passing this as the image getter makes Html.FromHtml call GetDrawable for the source
            // of each img tag in the string.
            _trialCostTextView.TextFormatted = Html.FromHtml(ViewModel.TrialCost, this, null);
            SetEnabledButtons(false);
            return _view;
        }

        private void StoreTrialSwitch_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			// Forwards the user's choice to the view model. Setting Checked in
			// ViewModel_ObjectChanged raises this event again only when the state actually
			// changes, and in that case it passes back TrialOn.
			ViewModel.SetTrial(_storeTrialSwitch.Checked);
        }
        protected override void ViewDidAppear()
        {
            base.ViewDidAppear();

            // Button titles and other properties come from the view model's button models. The
            // coin button's title is then overwritten with its HTML rendering so that embedded
            // images appear.
            _buttonBuyForMoney.Configure(ViewModel.BuyForMoneyButton);
		    _buttonBuyForCoins.Configure(ViewModel.BuyForCoinsButton);
		    _buttonBuyForCoins.TextFormatted = Html.FromHtml(ViewModel.BuyForCoinsButton.Title, this, null);

        }

        protected override void ViewModel_ObjectChanged(object sender, System.EventArgs e)
        {
            // Every change notification re-applies the enabled state. This is the only place that
            // turns the controls back on after SetEnabledButtons(false).
            _buttonBuyForMoney.Enabled = ViewModel.BuyForMoneyButton.IsEnabled;
            _buttonBuyForCoins.Enabled = ViewModel.BuyForCoinsButton.IsEnabled;
            _storeTrialSwitch.Enabled = ViewModel.TrialSwitchEnabled;

            _buttonBuyForMoney.Text = ViewModel.BuyForMoneyButton.Title;
            _buttonBuyForCoins.TextFormatted = Html.FromHtml(ViewModel.BuyForCoinsButton.Title, this, null);
		    _trialCostTextView.TextFormatted = Html.FromHtml(ViewModel.TrialCost, this, null);
		    _storeTrialSwitch.Checked = ViewModel.TrialOn;
        }
        
        private void BuyForMoneyButton_Click(object sender, System.EventArgs e)
        {
            // Disabling before invoking the command prevents a second purchase while the first is
            // in progress. The buttons stay disabled until the view model signals a change.
            SetEnabledButtons(false);
            ViewModel.BuyForMoneyButton.ClickCommand?.Invoke();
        }
        
        private void BuyForCoinsButton_Click(object sender, System.EventArgs e)
        {
            SetEnabledButtons(false);
            ViewModel.BuyForCoinsButton.ClickCommand?.Invoke();
        }
        
		private void SetEnabledButtons(bool enabled)
        {
            _buttonBuyForMoney.Enabled = enabled;
            _buttonBuyForCoins.Enabled = enabled;
            _storeTrialSwitch.Enabled = enabled;
        }

		public Drawable GetDrawable(string source) 
		{
			Drawable drawable = GardariaResources.Current.GetImageSource (source);
			// Html image spans draw within the drawable's bounds, so each image is given a 20dp
			// square, for example 40x40 pixels at density 2.0.
			drawable?.SetBounds(0,0, ConvertDpToPixels(20), ConvertDpToPixels(20));
			return drawable;
		}

		private int ConvertDpToPixels(float pointValue) {

			// The cast truncates the result, so 20dp at density 2.625 gives 52.5, which becomes 52
			// pixels.
			return (int) (pointValue * Activity.Resources.DisplayMetrics.Density);
		}

        /// <summary>
        /// Each button and the toggle has its handler detached before disposal, and every field is
        /// nulled before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _view = null;
            _storeProductTitle?.Dispose();
            _storeProductTitle = null;
            _storeDescription?.Dispose();
            _storeDescription = null;

            if (_buttonBuyForMoney != null)
            {
                _buttonBuyForMoney.Click -= BuyForMoneyButton_Click;
                _buttonBuyForMoney?.Dispose();
                _buttonBuyForMoney = null;
            }

            if (_buttonBuyForCoins != null)
            {
                _buttonBuyForCoins.Click -= BuyForCoinsButton_Click;
                _buttonBuyForCoins?.Dispose();
                _buttonBuyForCoins = null;
            }

            if (_storeTrialSwitch != null)
            {
                _storeTrialSwitch.CheckedChange -= StoreTrialSwitch_CheckedChange;
                _storeTrialSwitch?.Dispose();
                _storeTrialSwitch = null;
            }
            _trialTitleTextView?.Dispose();
            _trialTitleTextView = null;
            _trialCostTextView?.Dispose();
            _trialCostTextView = null;
            _trialDescriptionTextView?.Dispose();
            _trialDescriptionTextView = null;
            base.Dispose(disposing);
        }
    }
}
