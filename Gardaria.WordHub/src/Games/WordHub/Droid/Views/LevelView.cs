/*
 * Renders one level entry: title, description, buy button, lock icon or progress indicator, and an
 * expandable panel with timed and untimed play buttons. Attach copies view-model state into the
 * view through the property setters and subscribes to price updates, and Detach unsubscribes. The
 * property getters read back from the view model, so they need an attached view model. Sub-views
 * are looked up or inflated lazily, mostly the first time a setter needs them, and cached in
 * fields. Taps on the details row or the arrow toggle the panel with animation, while Expand and
 * Collapse change it without animation.
 */
using System;
using System.Linq.Expressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Gardaria.CommonShared;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.Droid.Animations;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Common;
using ProgressBar = Android.Widget.ProgressBar;

namespace Gardaria.Games.WordHub.Droid.Views
{
    public class LevelView : RelativeLayout
    {
        private LevelViewModel _viewModel;
        private View _view;
        private View _viewDetailsButton;
        private View _gamesDetails;
        /// <summary>
        /// True while the details panel is shown or sliding down. Expand and Collapse return early
        /// when it already has the requested value.
        /// </summary>
        private bool _expanded;
        private Animation _animation;
        private bool _animating;
        private View _levelDetails;
        private Button _buttonBuy;
        /// <summary>
        /// Tracks whether LevelView_Click is subscribed to the details row and the arrow. Repeated
        /// PlaysButtonVisible = true calls subscribe only once, and false removes the handlers only
        /// if they were added.
        /// </summary>
        private bool _attached;
        private View _imageLocked;
        private TextView _textDescription;
        private TextView _textTimedDescription;
        private TextView _textUntimedDescription;
        private ProgressIndicator _progressIndicator;
        private View _playUntimedButton;
        private View _playTimedButton;

        /// <summary>
        /// The JNI handle constructor does not run Init, so no layout is inflated and the cached
        /// views stay null.
        /// </summary>
        protected LevelView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {}

        public LevelView(Context context) : base(context)
        {
            Init();
        }

        private void Init()
        {
            _view = View.Inflate(Context, Resource.Layout.LevelView, this);
            _textDescription = _view.FindViewById<TextView>(Resource.Id.textDescription);
            _levelDetails = _view.FindViewById<View>(Resource.Id.levelDetails);
        }

        /// <summary>
        /// Order matters. BuyButtonVisible runs before BuyButtonText so the button exists when its
        /// text is set. PlaysButtonVisible adds the progress indicator and reads Progress from the
        /// view model, because the earlier Progress assignment has no effect while the indicator is
        /// still null.
        /// </summary>
        public void Attach(LevelViewModel viewModel)
        {
            _viewModel = viewModel;
            _view.FindViewById<TextView>(Resource.Id.textTitle).Text = _viewModel.LevelTitle;

            BuyButtonVisible = _viewModel.BuyButtonVisible;
            LevelDescription = _viewModel.LevelDescription;
            Progress = _viewModel.Progress;
            PlaysButtonVisible = _viewModel.LevelUnlocked;
            Current = _viewModel.IsCurrent;
            BuyButtonText = _viewModel.Price;

            // Detach removes this subscription.
            _viewModel.PriceUpdated += ViewModelOnPriceUpdated;

            // When the view is reused while already expanded, the open panel is refreshed with the
            // new view model's descriptions and button states. The null checks cover a panel that
            // was never inflated.
            if (Expanded)
            {
                if (_textUntimedDescription != null)
                {
                    _textUntimedDescription.Text = _viewModel.UntimedDescription;
                }
                if (_textTimedDescription != null)
                {
                    _textTimedDescription.Text = _viewModel.TimedDescription;
                }
                if (_playTimedButton != null)
                {
                    _playTimedButton.Enabled = _viewModel.TimedButtonEnabled;
                }
                if (_playUntimedButton != null)
                {
                    _playUntimedButton.Enabled = _viewModel.UntimedButtonEnabled;
                }
            }
        }

        private void ViewModelOnPriceUpdated(object sender, EventArgs eventArgs)
        {
            // The update is posted to the UI thread because views may only be changed there. The
            // price is read when the posted action runs, not when the event is raised.
            DeviceHelper.RunOnUiThread(() => BuyButtonText = _viewModel.Price);
        }

        /// <summary>
        /// The getter reads the view model, not the button. The setter finds the button and wires
        /// its click and dark style only on the first true value. False hides the button with Gone,
        /// but only if it was ever found.
        /// </summary>
        public bool BuyButtonVisible
        {
            get { return _viewModel.BuyButtonVisible; }
            set
            {
                if (value)
                {
                    if (_buttonBuy == null)
                    {
                        _buttonBuy = _view.FindViewById<Button>(Resource.Id.buttonBuy);
                        _buttonBuy.Click += ButtonBuy_Click;
                        _buttonBuy.SetButtonStyle(ViewModel.ActionButtonViewModel.ActionButtonType.Dark);
                    }
                    _buttonBuy.Visibility = ViewStates.Visible;
                    // BuyButtonText's getter returns the view model's Price, so the text is
                    // current when the button appears.
                    _buttonBuy.Text = BuyButtonText;
                }
                else
                {
                    if (_buttonBuy != null)
                    {
                        _buttonBuy.Visibility = ViewStates.Gone;
                    }
                }
            }
        }

        private void ButtonBuy_Click(object sender, EventArgs e)
        {
            _viewModel.BuyButton_Click();
        }

        /// <summary>
        /// The setter writes only when the view model reports the button visible and the button has
        /// been looked up. Otherwise the value is dropped, and the button picks up Price the next
        /// time it is shown.
        /// </summary>
        public string BuyButtonText
        {
            get { return _viewModel.Price; }
            set
            {
                if (BuyButtonVisible)
                {
                    if (_buttonBuy != null)
                    {
                        _buttonBuy.Text = value;
                    }
                }
            }
        }

        public void Detach()
        {
            _viewModel.PriceUpdated -= ViewModelOnPriceUpdated;
            _viewModel = null;
        }

        /// <summary>
        /// Setting this before AddProgressIndicator has run does nothing; the indicator reads this
        /// getter when it is created.
        /// </summary>
        public float Progress
        {
            get { return _viewModel.Progress; }
            set
            {
                if (_progressIndicator != null)
                {
                    _progressIndicator.Progress = value;
                }
            }
        }

        public string LevelDescription
        {
            get { return _textDescription.Text; }
            set
            {
                _textDescription.Text = value;
                // Blank or whitespace descriptions collapse the text view with Gone, so it takes
                // no space.
                _textDescription.Visibility = string.IsNullOrWhiteSpace(_textDescription.Text) ? ViewStates.Gone : ViewStates.Visible;
            }
        }

        /// <summary>
        /// Highlights the current level with the shared Me colour; false removes the background
        /// entirely.
        /// </summary>
        public bool Current
        {
            get { return _viewModel.IsCurrent; }
            set
            {
                if (value)
                {
                    this.SetBackgroundColor(GardariaResources.Colors.Me);
                }
                else
                {
                    this.Background = null;
                }
            }
        }

        /// <summary>
        /// Controls the unlocked state. True hides the lock icon with Invisible, keeping its space,
        /// and places the progress indicator in that spot using the lock icon's layout parameters;
        /// it also shows the arrow and hooks the click handlers. False shows the lock, hides the
        /// panel, indicator and arrow, and unhooks the handlers.
        /// </summary>
        public bool PlaysButtonVisible
        {
            get { return _viewModel.LevelUnlocked; }
            set
            {
                if (value)
                {
                    if (_imageLocked == null)
                    {
                        _imageLocked = _view.FindViewById<View>(Resource.Id.imageLocked);
                    }
                    _imageLocked.Visibility = ViewStates.Invisible;
                    AddProgressIndicator(_imageLocked.LayoutParameters);

                    if (_viewDetailsButton == null)
                    {
                        _viewDetailsButton = _view.FindViewById<View>(Resource.Id.imageViewMore);
                    }
                    _viewDetailsButton.Visibility = ViewStates.Visible;
                    if (!_attached)
                    {
                        _attached = true;
                        _levelDetails.Click += LevelView_Click;
                        _viewDetailsButton.Click += LevelView_Click;
                    }
                }
                else
                {
                    if (_imageLocked != null)
                    {
                        _imageLocked.Visibility = ViewStates.Visible;
                    }
                    if (_gamesDetails != null)
                    {
                        _gamesDetails.Visibility = ViewStates.Gone;
                    }
                    if (_progressIndicator != null)
                    {
                        _progressIndicator.Visibility = ViewStates.Gone;
                    }
                    if (_viewDetailsButton != null)
                    {
                        _viewDetailsButton.Visibility = ViewStates.Gone;
                    }
                    if (_attached)
                    {
                        _attached = false;
                        if (_viewDetailsButton != null)
                        {
                            _viewDetailsButton.Click -= LevelView_Click;
                        }
                        if (_levelDetails != null)
                        {
                            _levelDetails.Click -= LevelView_Click;
                        }
                    }
                }
            }
        }

        public void Expand()
        {
            Expand(false);
        }

        /// <summary>
        /// Plays the clockwise arrow rotation, then inflates the details panel from the ViewStub
        /// the first time. The stub replaces itself on inflation, so later calls use the cached
        /// _gamesDetails. The panel is first set to Gone so SlideDown can reveal it. The texts and
        /// button states are refreshed from the view model on every expand.
        /// </summary>
        private void Expand(bool animate)
        {
            if (_expanded)
            {
                return;
            }
            if (_viewDetailsButton != null)
            {
                _viewDetailsButton.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Animation.rotate_clockwise));
            }
            _expanded = true;
            if (_gamesDetails == null)
            {
                var stub = _view.FindViewById<ViewStub>(Resource.Id.stub);
                stub.LayoutResource = Resource.Layout.LevelDetailsView;
                _gamesDetails = stub.Inflate();
                _textUntimedDescription = _gamesDetails.FindViewById<TextView>(Resource.Id.textUntimedDescription);
                _textTimedDescription = _gamesDetails.FindViewById<TextView>(Resource.Id.textTimedDescription);
                _playUntimedButton = _gamesDetails.FindViewById<View>(Resource.Id.layoutButtonPlayUntimed);
                _playUntimedButton.Click += PlayUntimedButton_Click;
                _playTimedButton = _gamesDetails.FindViewById<View>(Resource.Id.layoutButtonPlayTimed);
                _playTimedButton.Click += PlayTimedButton_Click;
                _gamesDetails.Visibility = ViewStates.Gone;
            }
            _textUntimedDescription.Text = _viewModel.UntimedDescription;
            _textTimedDescription.Text = _viewModel.TimedDescription;
            _playTimedButton.Enabled = _viewModel.TimedButtonEnabled;
            _playUntimedButton.Enabled = _viewModel.UntimedButtonEnabled;
            if (animate)
            {
                AnimationHelper.SlideDown(_gamesDetails);
            }
            else
            {
                _gamesDetails.Visibility = ViewStates.Visible;
            }
        }

        public void Collapse()
        {
            Collapse(false);
        }

        /// <summary>
        /// Mirrors Expand, using the counterclockwise rotation. The panel is hidden only if it was
        /// ever inflated.
        /// </summary>
        private void Collapse(bool animate)
        {
            if (!_expanded)
            {
                return;
            }
            if (_viewDetailsButton != null)
            {
                _viewDetailsButton.StartAnimation(AnimationUtils.LoadAnimation(Context, Resource.Animation.rotate_counterclockwise));
            }
            _expanded = false;
            if (_gamesDetails != null)
            {
                if (animate)
                {
                    AnimationHelper.SlideUp(_gamesDetails);
                }
                else
                {
                    _gamesDetails.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// The private setter is the animated path used by taps. Expand and Collapse are public and
        /// switch without animation.
        /// </summary>
        public bool Expanded
        {
            get { return _expanded; }
            private set
            {
                if (_expanded == value)
                {
                    return;
                }
                if (value)
                {
                    Expand(true);
                }
                else
                {
                    Collapse(true);
                }
            }
        }

        private void PlayTimedButton_Click(object sender, EventArgs e)
        {
            _viewModel.TimedGame_Click();
        }

        private void PlayUntimedButton_Click(object sender, EventArgs e)
        {
            _viewModel.UntimedGame_Click();
        }

        /// <summary>
        /// Taps toggle the panel only while the view model reports the level as unlocked.
        /// </summary>
        private void LevelView_Click(object sender, EventArgs e)
        {
            if (PlaysButtonVisible)
            {
                Expanded = !Expanded;
            }
        }

        /// <summary>
        /// The indicator is created once and added to this RelativeLayout with the lock icon's
        /// layout parameters, so it occupies the lock's position. Later calls only refresh the
        /// progress and make it visible.
        /// </summary>
        private void AddProgressIndicator(ViewGroup.LayoutParams layoutParameters)
        {
            if (_progressIndicator == null)
            {
                _progressIndicator = new ProgressIndicator(Context)
                {
                    LayoutParameters = layoutParameters,
                };
                this.AddView(_progressIndicator);
            }
            _progressIndicator.Progress = Progress;
            _progressIndicator.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Releases the Java wrappers of the cached views and unhooks every handler added in this
        /// class before the base disposal. Views that were never looked up are null and skipped.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _view?.Dispose();
            _view = null;
            if (_attached)
            {
                _levelDetails.Click -= LevelView_Click;
                if (_viewDetailsButton != null)
                {
                    _viewDetailsButton.Click -= LevelView_Click;
                }

            }
            if (_playUntimedButton != null)
            {
                _playUntimedButton.Click -= PlayUntimedButton_Click;
                _playUntimedButton.Dispose();
                _playUntimedButton = null;
            }
            if (_playTimedButton != null)
            {
                _playTimedButton.Click -= PlayTimedButton_Click;
                _playTimedButton.Dispose();
                _playTimedButton = null;
            }

            _viewDetailsButton?.Dispose();
            _viewDetailsButton = null;

            _levelDetails.Click -= LevelView_Click;
            _levelDetails.Dispose();
            _levelDetails = null;

            _gamesDetails?.Dispose();
            _gamesDetails = null;

            _textUntimedDescription?.Dispose();
            _textUntimedDescription = null;
            _textTimedDescription?.Dispose();
            _textTimedDescription = null;

            if (_buttonBuy != null)
            {
                _buttonBuy.Click -= ButtonBuy_Click;
                _buttonBuy.Dispose();
                _buttonBuy = null;
            }

            _imageLocked?.Dispose();
            _imageLocked = null;

            _textDescription?.Dispose();
            _textDescription = null;

            _progressIndicator?.Dispose();
            _progressIndicator = null;

            base.Dispose(disposing);
        }
    }
}
