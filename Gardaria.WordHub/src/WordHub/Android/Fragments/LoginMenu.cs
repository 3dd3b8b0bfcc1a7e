/*
 * Drives the login menu screen. It inflates the layout once, builds a welcome title whose game
 * name is colored letter by letter, and shows or hides a panel of social login buttons through the
 * Expanded property with slide and fade animations. Button handlers are attached in ViewWillAppear
 * and detached in ViewDidDisappear, so they exist only while the screen is visible. The play,
 * register and login-details buttons forward to the MainMenuViewModel, and a NeedLoginMessage
 * opens the panel on the UI thread.
 */
using Android.Animation;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Gardaria.Core.Messages;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub.Common;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace Gardaria.WordHub.Android.Fragments
{
    using System;
    using Core;
    using CommonShared;

    public class LoginMenu : BaseFragment<MainMenuViewModel>
    {
        private View _view;
        private View _tfdLoginButton, 
                           _facebookLoginButton, 
                           _googleLoginButton, 
                           _yahooLoginButton, 
                           _twitterLoginButton,
                           _registerButton,
                           _playOfflineButton,
                           _playUntimedButton;
        private View _loginButtons;
        private bool _expanded;
        private View _loginDetailsButton,
                           _multiplayerButton;
        private Gardaria.Games.WordHub.Droid.Views.SocialButtonsView _loginButtonView;

        public LoginMenu()
        {
        }

        protected LoginMenu(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            // The inflated view is cached across OnCreateView calls. Lookups and title setup run
            // only once, and a re-created view returns the same widgets that the handler code
            // refers to.
            if (_view == null)
            {
                _view = inflater.Inflate(Resource.Layout.LoginMenu, container, false);
                _loginButtonView = new Gardaria.Games.WordHub.Droid.Views.SocialButtonsView(_view.FindViewById(Resource.Id.login_buttons_tablet));
                _registerButton = _view.FindViewById<View>(Resource.Id.RegisterButton);
                _multiplayerButton = _view.FindViewById<View>(Resource.Id.login_multiplayer_button);
                _playOfflineButton = _view.FindViewById<View>(Resource.Id.PlayOffline);
                _playUntimedButton = _view.FindViewById<View>(Resource.Id.PlayUntimed);
                _loginButtons = _view.FindViewById<View>(Resource.Id.login_buttons);
                _loginDetailsButton = _view.FindViewById<View>(Resource.Id.login_details_button);
                // start up in collapsed state
                _loginButtons.Visibility = ViewStates.Gone;
                _view.FindViewById<TextView>(Resource.Id.welcomeTxt).TextFormatted = CreateTitle();
            }
            return _view;
        }

        private static Java.Lang.ICharSequence CreateTitle()
        {
            var welcome = GardariaResources.Current.GetString("newGame_Welcome");
            var game = GardariaResources.Current.GetString("AppName");
            // The text is the welcome string, a space, the game name and an exclamation mark. With
            // a 7-letter welcome and a 4-letter name it is 13 characters long, with the name at
            // indices 8 to 11 and the mark at index 12.
            var result = new SpannableStringBuilder(welcome + " " + game + "!");
            var defaultColor = new ForegroundColorSpan(GardariaResources.Colors.DefaultText);
            result.SetSpan(defaultColor, 0, welcome.Length - 1, SpanTypes.ExclusiveExclusive);

            for (int i = 0; i < game.Length; i++)
            {
                char letter = game[i];
                var span = new ForegroundColorSpan(GardariaResources.Colors.GetColorForLetter(letter.ToString()));
                // Letter i of the name sits at welcome.Length + 1 + i, just after the space, and
                // gets the color that GetColorForLetter returns for it.
                result.SetSpan(span, welcome.Length + i + 1, welcome.Length + i + 2, SpanTypes.ExclusiveExclusive);
            }
            // This range after the name covers exactly the exclamation mark.
            result.SetSpan(defaultColor, welcome.Length + game.Length + 1, welcome.Length + game.Length + 2, SpanTypes.ExclusiveExclusive);
            return result;
        }

        void LoginDetailsButton_Click(object sender, EventArgs e)
        {
            Expanded = !Expanded;
        }

        public bool Expanded
        {
            get
            {
                return _expanded;
            }
            private set
            {
                
                // Returning early on an unchanged value stops the animations from replaying when a
                // NeedLoginMessage arrives while the panel is already expanded.
                if (_expanded == value)
                    return;
                _expanded = value;
                if (value)
                {
                    // The social buttons view gets its view model on the first expansion only;
                    // later expansions keep it.
                    if (_loginButtonView.ViewModel == null)
                        _loginButtonView.ViewModel = ViewModel.LoginButtonsViewModel;
                    _loginDetailsButton.StartAnimation(AnimationUtils.LoadAnimation(Activity, global::Android.Resource.Animation.FadeIn));
                    Gardaria.Games.WordHub.Droid.Animations.AnimationHelper.SlideDown(_loginButtons);
                }
                else
                {
                    _loginDetailsButton.StartAnimation(AnimationUtils.LoadAnimation(Activity, global::Android.Resource.Animation.FadeOut));
                    Gardaria.Games.WordHub.Droid.Animations.AnimationHelper.SlideUp(_loginButtons);
                }
            }
        }

        protected override void ViewWillAppear()
        {
            // Expanded starts view animations, so the message handler sets it through
            // DeviceHelper.RunOnUiThread rather than on the thread that delivers the message.
            MessageManager.Subscribe<NeedLoginMessage>(msg => DeviceHelper.RunOnUiThread(() => Expanded = true));
            _loginDetailsButton.SetLayerType(LayerType.Software, null);
            if (_registerButton != null)
                _registerButton.Click += RegisterButton_Click;
            if (_loginDetailsButton != null)
                _loginDetailsButton.Click += LoginDetailsButton_Click;
            if (_multiplayerButton != null)
                _multiplayerButton.Click += LoginDetailsButton_Click;
            if (_playOfflineButton != null)
                _playOfflineButton.Click += PlayOfflineButton_Click;
            if (_playUntimedButton != null)
                _playUntimedButton.Click += PlayUntimedButton_Click;
           
            _loginButtonView.Attach();
            base.ViewWillAppear();
        }

        protected override void ViewDidDisappear()
        {
            // Each handler added in ViewWillAppear is removed here, so showing the screen again
            // does not make the handlers fire twice.
            if (_registerButton != null)
                _registerButton.Click -= RegisterButton_Click;
            if (_loginDetailsButton != null)
                _loginDetailsButton.Click -= LoginDetailsButton_Click;
            if (_multiplayerButton != null)
                _multiplayerButton.Click -= LoginDetailsButton_Click;
            if (_playOfflineButton != null)
                _playOfflineButton.Click -= PlayOfflineButton_Click;
            if (_playUntimedButton != null)
                _playUntimedButton.Click -= PlayUntimedButton_Click;
            // Detach pairs with the Attach call in ViewWillAppear.
            _loginButtonView.Detach();
            base.ViewDidDisappear();
        }

        public override void OnDestroy()
        {
            // Disposes each held view wrapper and sets it to null. A later OnCreateView then finds
            // _view null and inflates a fresh layout instead of reusing a disposed one.
            base.OnDestroy();
            _tfdLoginButton?.Dispose();
            _tfdLoginButton = null;
            _facebookLoginButton?.Dispose();
            _facebookLoginButton = null;
            _googleLoginButton?.Dispose();
            _googleLoginButton = null;
            _yahooLoginButton?.Dispose();
            _yahooLoginButton = null;
            _twitterLoginButton?.Dispose();
            _twitterLoginButton = null;
            _registerButton?.Dispose();
            _registerButton = null;
            _loginDetailsButton?.Dispose();
            _loginDetailsButton = null;
            _playOfflineButton?.Dispose();
            _playOfflineButton = null;
            _playUntimedButton?.Dispose();
            _playUntimedButton = null;
            _view?.Dispose();
            _view = null;
        }

        void PlayOfflineButton_Click(object sender, EventArgs eventArgs)
        {
            // The flag passed to OnPlayButtonClicked is false for the offline button and true for
            // the untimed button.
            ViewModel.OnPlayButtonClicked(false);
        }

        private void PlayUntimedButton_Click(object sender, EventArgs e)
        {
            ViewModel.OnPlayButtonClicked(true);
        }

        void RegisterButton_Click(object sender, EventArgs e)
        {
            ViewModel.OnRegisterButtonClicked();
            // Collapses the login panel after the register action is handed to the view model.
            Expanded = false;
        }
    }

}
