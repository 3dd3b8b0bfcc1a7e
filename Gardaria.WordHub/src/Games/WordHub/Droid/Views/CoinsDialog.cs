/*
 * Shows the coin balance, purchase buttons and free-coin offers of a CoinsDialogViewModel. Init
 * finds the views, wires each buy button to its view-model method, and wraps the two social rows
 * in SocialButtonsView helpers. Show gives the rows their models and attaches them after the base
 * Show has run. Dismiss detaches them after the base Dismiss. The dialog also acts as the Html
 * image getter, so image tags in the free-coin texts are resolved from app image resources.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Widget;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.WordHub.Android;
using Gardaria.WordHub.Common;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// Coin balance, the three coin packs with their prices, and the share buttons that earn free
    /// coins.
    /// </summary>
    public class CoinsDialog : BaseDialog<CoinsDialogViewModel>, Html.IImageGetter
    {
        private ImageView _avatar;
        private TextView _title, _freeText1, _freeText2;
        private Button _buySmall, _buyMedium, _buyLarge;
        /// <summary>
        /// Helpers for the social share row and the instant share row; each one adds and rebinds
        /// its buttons inside its container.
        /// </summary>
        private SocialButtonsView _socialButtons, _instantSocialButtons;

        protected CoinsDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        public CoinsDialog(Activity activity) : base(activity)
        {
            Init();
        }

        private void Init()
        {
            SetContentView(Resource.Layout.coinsdialog);
            _avatar = FindViewById<ImageView>(Resource.Id.coins_avatar);
            _title = FindViewById<TextView>(Resource.Id.coins_title);
            _freeText1 = FindViewById<TextView>(Resource.Id.coins_free_text1);
            _freeText2 = FindViewById<TextView>(Resource.Id.coins_free_text2);
            _buySmall = FindViewById<Button>(Resource.Id.coins_buy_small);
            _buyMedium = FindViewById<Button>(Resource.Id.coins_buy_medium);
            _buyLarge = FindViewById<Button>(Resource.Id.coins_buy_large);
            // Buy clicks are ignored while no view model is set.
            _buySmall.Click += (s, e) => ViewModel?.BuyCoinsSmall();
            _buyMedium.Click += (s, e) => ViewModel?.BuyCoinsMedium();
            _buyLarge.Click += (s, e) => ViewModel?.BuyCoinsLarge();
            _socialButtons = new SocialButtonsView(FindViewById(Resource.Id.coins_social_buttons));
            _instantSocialButtons = new SocialButtonsView(FindViewById(Resource.Id.coins_instant_buttons));
        }

        public override void Show()
        {
            // The base Show calls OnShow and OnViewModelChanged first; the rows get their models
            // and are attached only after that.
            base.Show();
            // A null model leaves its row empty. Setting a model while detached only refreshes the
            // row; Attach then subscribes to it and refreshes again.
            _socialButtons.ViewModel = ViewModel?.SocialButtons;
            _instantSocialButtons.ViewModel = ViewModel?.InstantSocialButtons;
            _socialButtons.Attach();
            _instantSocialButtons.Attach();
        }

        public override void Dismiss()
        {
            // Detaching stops the rows from following their models while hidden; their buttons
            // stay in place until the next Refresh.
            base.Dismiss();
            _socialButtons.Detach();
            _instantSocialButtons.Detach();
        }

        protected override void OnViewModelChanged()
        {
            var vm = ViewModel;
            if (vm == null) return;
            _title.Text = vm.Title;
            _buySmall.Text = vm.PriceSmall;
            _buyMedium.Text = vm.PriceMedium;
            _buyLarge.Text = vm.PriceLarge;
            // A null text becomes an empty string before parsing; images come from this dialog's
            // GetDrawable, and no tag handler is used.
            _freeText1.TextFormatted = Html.FromHtml(vm.GetFreeCoinsText1 ?? "", this, null);
            _freeText2.TextFormatted = Html.FromHtml(vm.GetFreeCoinsText2 ?? "", this, null);
            _avatar.SetImageBitmap(vm.AvatarUrl, vm.DefaultAvatar);
            // The instant row drops the networks already shared to.
            _instantSocialButtons.Refresh();
        }

        /// <summary>
        /// Looks up the image source by name in GardariaResources and sets its bounds to the
        /// image's own size, since a drawable's bounds start empty and it would otherwise take no
        /// space in the text; an unknown name returns null.
        /// </summary>
        public Drawable GetDrawable(string source)
        {
            var drawable = GardariaResources.Current.GetImageSource(source);
            drawable?.SetBounds(0, 0, drawable.IntrinsicWidth, drawable.IntrinsicHeight);
            return drawable;
        }
    }
}
