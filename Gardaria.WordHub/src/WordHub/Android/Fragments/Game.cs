/*
 * Runs one word round on screen. OnCreateView builds the layout once, and the lifecycle then goes
 * ViewWillAppear (bindings), ViewDidAppear (start the round, load the word, hook view model
 * events), ViewDidDisappear (unhook them) and OnDestroy (release views). Letters picked on the
 * wheel and letters typed in the input field are kept in step through the _showingLetters flag.
 * Each selection change goes to the view model for scoring. A positive score starts a bubble
 * animation flying toward the score text and resets the wheel for the next word.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Core;
using Gardaria.CommonShared;
using Gardaria.Games.Shared;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Adapters;
using Gardaria.WordHub.Android.Views;
using Gardaria.WordHub.Interfaces;
using System;
using Android.Views.Animations;
using Android.Graphics;
using Gardaria.Commons.Animation;
using Gardaria.Games.WordHub.Droid.Animations;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.Games.WordHub.Droid.Views;
using AnimatorHelper = Android.Animation.AnimatorInflater;
using Gardaria.Games.WordHub.Droid;
using Gardaria.WordHub.Common;
using Color = Android.Graphics.Color;

namespace Gardaria.WordHub.Android.Fragments
{
    public class Game : BaseFragment<WordHubGameRoundViewModel>
    {
        private GridView _foundWordsContainer;
        private Button _quitGameButton;
        private RelativeLayout _view;
        private Circle _gameProgress;
        private WordwheelView _wordwheel;
        private InputField _inputFieldView;
        private FoundWordAdapter _wordAdapter;
        /// <summary>
        /// Length of the score bubble's flight, passed to the animation builder.
        /// </summary>
        private const int BubbleAnimationDuration = 2000; //ms
        private IAnimator _animator;
        private GameStatusBar _gameStatusBar;
        private WordWheelCreator _wordwheelCreator;
        /// <summary>
        /// Set only while the wheel's selection is being written into the input field, so
        /// InputField_TextChanged ignores that echo instead of selecting the letters again.
        /// </summary>
        private bool _showingLetters;

        /// <summary>
        /// Bubble scale for each score bracket; it shares its index with
        /// GardariaResources.Colors.BubbleColors.
        /// </summary>
        private readonly float[] _bubbleWidths = {
            0.25f, 0.33f, 0.4f, 0.6f
        };
        private Button _hintButton;
        private View _gameScoreText;
        private global::Android.Animation.Animator _hintAnimator;

        public Game()
        {
        }

        protected Game(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }


        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // The layout is inflated and handlers are attached only on the first call; later
                // calls return the cached layout, so the handlers are never added twice.
                if (_view == null)
                {
                    // attachToRoot is false because the fragment's container adds the returned
                    // view itself.
                    _view = inflater.Inflate(Resource.Layout.game, container, false) as RelativeLayout;
                    if (_view == null)
                    {
                        return null; //its fragment abort mission. 
                    }
                    _wordwheel = _view.FindViewById<WordwheelView>(Resource.Id.wordwheel);
                    _inputFieldView = _view.FindViewById<InputField>(Resource.Id.et_user_input);
                    _inputFieldView.Click += _inputFieldView_Click;
                    _inputFieldView.TextChanged += InputField_TextChanged;
                    _gameStatusBar = new GameStatusBar(_view);
                    _gameProgress = _view.FindViewById<Circle>(Resource.Id.gameProgress);
                    _foundWordsContainer = _view.FindViewById<GridView>(Resource.Id.found_words);
                    _wordAdapter = new FoundWordAdapter(Activity.ApplicationContext, ViewModel.FoundWords);
                    _foundWordsContainer.Adapter = _wordAdapter;
                    // The creator drives the same WordwheelView instance that the WordWheel
                    // property exposes.
                    _wordwheelCreator = new WordWheelCreator(WordWheel); //pass a shared instance of wordwheel.
                    _wordwheelCreator.SelectedLettersChanged += WordwheelCreator_SelectedLettersChanged;
                    _hintButton = _view.FindViewById<Button>(Resource.Id.hint_button);
                    // Hardware layer for the button that the alpha animator and shake animation
                    // act on.
                    _hintButton.SetLayerType(LayerType.Hardware, null);
                    _gameScoreText = _view.FindViewById<View>(Resource.Id.tv_score_name);
                }
            }
            catch 
            {
            }

            return _view;
        }

        private void HintButton_Click(object sender, EventArgs e)
        {
            ViewModel.HintButton.ClickCommand?.Invoke();
        }

        private void _inputFieldView_Click(object sender, EventArgs e)
        {
            _wordwheelCreator.UnselectAll();
        }

        /// <summary>
        /// Typed letters (a keyboard) pick the wheel's letters as taps do; letters the wheel lacks
        /// are dropped, and the field then shows the picked ones.
        /// </summary>
        private void InputField_TextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            var typed = _inputFieldView.Text ?? "";
            // Returns if the wheel caused this change, or if the field already holds the view
            // model's input ignoring case; without this, selection → text → selection would loop.
            if (_showingLetters || typed.Equals(ViewModel.InputText, StringComparison.OrdinalIgnoreCase))
                return;
            // The selection is rebuilt from scratch on every change: typing "CAT" clears the
            // wheel, then selects C, A and T in order.
            _wordwheelCreator.UnselectAll();
            foreach (var c in typed)
                _wordwheelCreator.Select(c);
        }

        private void WordwheelCreator_SelectedLettersChanged(object sender, WordWheelCreator.SelectedLettersChangedEventArgs e)
        {
            // The flag brackets the write, so the TextChanged event it raises returns early.
            _showingLetters = true;
            _inputFieldView.Text = e.Letters?.ToUpper();
            _showingLetters = false;
            // SetInputText returns the word's score; a value above zero means the word was
            // accepted.
            var score = ViewModel.SetInputText(e.Letters?.ToUpper());
            if (score > 0)
            {
                AnimateBubbleScore(score);
                // Once a word is accepted, the wheel is disabled and the field and selection are
                // cleared.
                _wordwheelCreator.Enabled = false;
                _inputFieldView.Text = "";
                _wordwheelCreator.UnselectAll();
            }
            // The grid is refreshed because the view model's FoundWords may have changed.
            _wordAdapter.NotifyDataSetChanged();
        }

        protected override void ViewWillAppear()
        {
            // Each status bar property and the hint button title are bound to their view model
            // source.
            Binding
                .Add(()=>_gameStatusBar.Score, ()=>ViewModel.CurrentScores)
                .Add(()=>_gameStatusBar.FoundWords, ()=>ViewModel.FoundWords.Count)
                .Add(()=>_gameStatusBar.TotalWords, ()=>ViewModel.AnswersCount)
                .Add(()=>_gameStatusBar.IsTimeUp, ()=>ViewModel.IsTimeUp)
                .Add(() => _gameStatusBar.Timer, () => ViewModel.Timer)
                .Add(()=>_gameStatusBar.ScoreLabel, ()=>ViewModel.ScoreLabel)
                .Add(()=>_gameStatusBar.WordsLabel, ()=>ViewModel.WordsLabel)
                .Add(()=>_hintButton.Text, ()=>ViewModel.HintButton.Title);

            // Shows the current score, using the same duration as the bubble-to-score animation.
            _gameStatusBar.SetScores(ViewModel.CurrentScores, AnimationHelper.BubbleToScoreAnimationDuration);
            base.ViewWillAppear();
        }

        protected override void ViewDidAppear()
        {
            // Start runs first, then the wheel is loaded with the scrambled word and the field is
            // cleared.
            Start();
            _wordwheelCreator.SetNewWord(ViewModel.ScrambledWord);
            _inputFieldView.Text = "";
            // Handlers added here are removed in ViewDidDisappear, so each appear/disappear pair
            // stays balanced.
            _hintButton.Click += HintButton_Click;
            _hintButton.Configure(ViewModel.HintButton); //bind to viewmodel
            ViewModel.AnimateHintButton += ViewModel_AnimateHintButton;
            ViewModel.NoHint += ViewModel_NoHint;
            // Lets the view model select wheel letters; reset to null in ViewDidDisappear.
            ViewModel.Selector = _wordwheelCreator.Select; //allow viewmodel to send signals to the wordwheel
            _gameProgress.Visibility = ViewModel.ShowGameProgress ? ViewStates.Visible : ViewStates.Invisible;
            base.ViewDidAppear();
        }

        private void ViewModel_NoHint(object sender, EventArgs e)
        {
            // The shake runs only when the app's animation setting is on, and always on the UI
            // thread.
            if (!AppEnvironment.Current.ApplicationSettings.AnimationOn) return;
            DeviceHelper.RunOnUiThread(() =>
            {
                _hintButton.StartAnimation(AnimationUtils.LoadAnimation(Activity, Resource.Animation.shake));
            });
        }
        private void ViewModel_AnimateHintButton(object sender, EventArgs e)
        {
            // Skipped when the system animator scale is zero or below, meaning animations are
            // turned off.
            if (GardariaAndroidEnvironment.AnimatorScale <= 0)
                return;
            DeviceHelper.RunOnUiThread(() =>
            {
                if (_hintAnimator == null)
                {
                    //i lazy create an object which not garbage collected. we have to reuse it
                    _hintAnimator = AnimatorHelper.LoadAnimator(Activity, Resource.Animator.hint_button_alpha);
                }
                // The one cached animator is retargeted and restarted on every event.
                _hintAnimator.SetTarget(_hintButton);
                _hintAnimator.Start();
            });
        }

        /// <summary>
        /// Flies a "+score" bubble from the input field toward the score text, sized and colored by
        /// score bracket.
        /// </summary>
        private void AnimateBubbleScore(int score)
        {
            if (GardariaAndroidEnvironment.AnimatorScale <= 0)
            {
                return;
            }
            // Brackets: 1–2 → 0, 3–4 → 1, 5–8 → 2, 9 and above → 3; for example, a score of 6
            // gives index 2, so BubbleColors[2] and scale 0.4.
            var index = score < 3 ? 0 : score < 5 ? 1 : score <= 8 ? 2 : 3;
            var color = GardariaResources.Colors.BubbleColors[index];
            var view = new BubbleView(Activity, color, "+" + score);
            // If the field has not been laid out yet, Measure(0, 0) gets its unconstrained size so
            // its height can size the bubble.
            if (_inputFieldView.MeasuredWidth == 0 || _inputFieldView.MeasuredHeight == 0)
            {
                _inputFieldView.Measure(0, 0);
            }
            view.Visibility = ViewStates.Invisible;
            // The bubble is added hidden, as a square whose side is the field's measured height.
            _view.AddView(view, _inputFieldView.MeasuredHeight, _inputFieldView.MeasuredHeight);
            
            // The path starts at the field, ends at the score text's x at y = 1, and curves around
            // the wheel's center with a radius of half the wheel width plus the bubble size; the
            // view is disposed when the path ends.
            AnimationHelper.AnimateView(view)
                .From(_inputFieldView.GetX(), _inputFieldView.GetY())
                .To(_gameScoreText.GetX(), 1)
                .Anchor(_inputFieldView.MeasuredHeight/2)
                .Radius(_wordwheel.GetX() + _wordwheel.Width*.5f, _wordwheel.GetY() + _wordwheel.Height*.5f, _wordwheel.Width*.5f + _inputFieldView.MeasuredHeight)
                .Scale(_bubbleWidths[index])
                .Duration(BubbleAnimationDuration)
                .HideAtTheEnd(0.1f)
                .DisposeViewOnEnd()
                .Start();
            
        }

        protected override void ViewDidDisappear()
        {
            // Undoes the wiring done in ViewDidAppear.
            ViewModel.Selector = null;
            _hintButton.Click -= HintButton_Click;
            ViewModel.AnimateHintButton -= ViewModel_AnimateHintButton;
            ViewModel.NoHint -= ViewModel_NoHint;
            base.ViewDidDisappear();
        }

        /// <summary>
        /// Pauses the game.
        /// </summary>
        public override void Pause()
        {
            ViewModel.Pause();
        }

        public override void Resume()
        {
            // Resuming goes through the same Start path as ViewDidAppear.
            Start();
        }

        private void Start()
        {
            // The progress callback is assigned before the view model starts, so progress updates
            // reach the circle.
            ViewModel.ProgressUpdater = _gameProgress.OnAnimationUpdate;
            ViewModel.Start();
        }

        public void StopTimer()
        {
            // Stops and drops the animator only when one is held.
            if (_animator != null)
            {
                _animator.Stop();
                _animator = null;
            }
        }

        /// <summary>
        /// Null before OnCreateView runs and after OnDestroy.
        /// </summary>
        public IWordWheelView WordWheel
        {
            get
            {
                return _wordwheel;
            }
        }

        public IInputField InputField
        {
            get
            {
                return _inputFieldView;
            }
        }

        public GameStatusBar GameStatusBar
        {
            get
            {
                return _gameStatusBar;
            }
        }

        public override void OnDetach()
        {
            base.OnDetach();
            // The animator is cancelled before it is disposed, then dropped; it is created again
            // on the next hint event if needed.
            if (_hintAnimator != null)
            {
                _hintAnimator.Cancel();
                _hintAnimator?.Dispose();
                _hintAnimator = null;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _wordwheel?.Dispose();
            _wordwheel = null;

            // Handlers are detached before the field is disposed.
            if (_inputFieldView != null)
            {
                _inputFieldView.Click -= _inputFieldView_Click;
                _inputFieldView.TextChanged -= InputField_TextChanged;
            }
            _inputFieldView?.Dispose();
            _inputFieldView = null;

            _quitGameButton?.Dispose();
            _quitGameButton = null;

            _gameProgress?.Dispose();
            _gameProgress = null;

            _foundWordsContainer?.Dispose();
            _foundWordsContainer = null;

            _wordAdapter?.Dispose();
            _wordAdapter = null;

            _hintButton?.Dispose();
            _hintButton = null;

            // The score text is dropped without being disposed.
            _gameScoreText = null;

            // The event is detached before the reference is dropped, if OnCreateView built the
            // creator.
            if (_wordwheelCreator != null) _wordwheelCreator.SelectedLettersChanged -= WordwheelCreator_SelectedLettersChanged;
            _wordwheelCreator = null;

            _gameStatusBar?.Dispose();
            _gameStatusBar = null;

            _view?.Dispose();
            _view = null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
