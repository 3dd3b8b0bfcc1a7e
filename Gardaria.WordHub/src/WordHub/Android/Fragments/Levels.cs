/*
 * Shows the player's level list and totals: levels completed, words found and games played. The
 * layout is inflated once and reused. Each time the screen is about to appear, the totals are
 * bound to the view model, and one LevelView child per level is reused or created. The current
 * level is expanded and the others collapsed. View model changes rebind the existing children.
 * Social buttons and level views are attached when the screen appears and detached when it
 * disappears, and OnDestroy releases every view reference.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.Droid;
using Gardaria.Games.WordHub.Droid.Views;
using System;
using System.Diagnostics;
using Gardaria.WordHub.Common;

namespace Gardaria.WordHub.Android.Fragments
{
    public class Levels : BaseFragment<LevelsViewModel>
    {
        private View _view;
        private ImageView _avatarView;
        private SocialButtonsView _socialButtonView;

        private TextView _levelsText;
        private TextView _levelsLabel;
        private TextView _wordsText;
        private TextView _wordsLabel;
        private TextView _gamesText;
        private TextView _gamesLabel;
        private LinearLayout _levelsContainer;
        private Stopwatch st;

        public Levels()
        {
        }

        protected Levels(IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The view is built only on the first call, so the avatar click handler is attached
            // once.
            if (_view == null)
            {
                // Inflated with a null root, so the root element's layout parameters from the XML
                // are not applied.
                _view = inflater.Inflate(Resource.Layout.levels, null);

                _avatarView = _view.FindViewById<ImageView>(Resource.Id.iv_nav_avatar);
                _avatarView.Click += AvatarView_Click;

                // Wraps the social buttons container and binds it to the view model's
                // SocialButtons.
                _socialButtonView = new SocialButtonsView(_view.FindViewById(Resource.Id.ll_social_buttons_container)) { ViewModel = ViewModel.SocialButtons };
                _levelsText = _view.FindViewById<TextView>(Resource.Id.tv_levels_completed);
                _levelsLabel = _view.FindViewById<TextView>(Resource.Id.tv_levels_label);
                _wordsText = _view.FindViewById<TextView>(Resource.Id.tv_words_found);
                _wordsLabel = _view.FindViewById<TextView>(Resource.Id.tv_words_label);
                _gamesText = _view.FindViewById<TextView>(Resource.Id.tv_games_played);
                _gamesLabel = _view.FindViewById<TextView>(Resource.Id.tv_games_label);
                _levelsContainer = _view.FindViewById<LinearLayout>(Resource.Id.ll_levels);
            }

            return _view;
        }

        private void AvatarView_Click(object sender, EventArgs e)
        {
            ViewModel.MyPlayer?.OnClick();
        }

        protected override void ViewWillAppear()
        {
            base.ViewWillAppear();

            // Count values are shown through ToString, and labels are bound as they are.
            Binding.Add(() => _levelsText.Text, () => ViewModel.LevelsCompleted.ToString())
                .Add(() => _levelsLabel.Text, () => ViewModel.LevelsCompletedLabel)
                .Add(() => _wordsText.Text, () => ViewModel.WordsFound.ToString())
                .Add(() => _wordsLabel.Text, () => ViewModel.WordsFoundLabel)
                .Add(() => _gamesText.Text, () => ViewModel.GamesPlayed.ToString())
                .Add(() => _gamesLabel.Text, () => ViewModel.GamesPlayedLabel);

            // Software layer for the container, while each level view below gets a hardware layer.
            _levelsContainer.SetLayerType(LayerType.Software, null);

            for (var i = 0; i < ViewModel.Levels.Length; i++)
            {
                LevelView levelView;
                // True when no child exists yet at index i; for example, with 3 children and 5
                // levels, i = 3 and i = 4 create new views.
                if (_levelsContainer.ChildCount - 1 < i)
                {
                    levelView = new LevelView(_levelsContainer.Context); //create new only when required
                    _levelsContainer.AddView(levelView);    
                }
                else
                {
                    // If the child is not a LevelView, the cast gives null and the calls below
                    // skip it.
                    levelView = _levelsContainer.GetChildAt(i) as LevelView;
                }

                levelView?.SetLayerType(LayerType.Hardware, null);

                levelView?.Attach(ViewModel.Levels[i]);

                if (ViewModel.Levels[i].IsCurrent) //if current
                {
                    levelView?.Expand(); //expand it to show content
                }
                else
                {
                    levelView?.Collapse(); //otherwise hide content
                }
            }
        }

        /// <summary>
        /// Only children that already exist are rebound; the current level is expanded, but no
        /// level is collapsed here.
        /// </summary>
        protected override void ViewModel_ObjectChanged(object sender, EventArgs e)
        {
            for (var i = 0; i < ViewModel.Levels.Length; i++)
            {
                if (_levelsContainer.ChildCount > i)
                {
                    var view = _levelsContainer.GetChildAt(i) as LevelView;
                    // Rebinds the child to the level data now held at the same index.
                    view?.Attach(ViewModel.Levels[i]); //rebind level obj
                    if (ViewModel.Levels[i].IsCurrent)
                        view?.Expand(); //Expand current lvl
                }
            }
        }

        protected override void ViewDidAppear()
        {
            // Loads the avatar from its URL, with the default avatar image as fallback.
            Utilities.SetImageBitmap(_avatarView, ViewModel.MyPlayer.AvatarUrl, GardariaResources.Current.GetImageSource(GardariaResources.Images.DefaultAvatar));
            _socialButtonView.Attach();
            base.ViewDidAppear();
        }

        protected override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
            _socialButtonView.Detach();

            // Every LevelView child is detached, including any beyond the current level count.
            for (var i = 0; i < _levelsContainer.ChildCount; i++)
            {
                (_levelsContainer.GetChildAt(i) as LevelView)?.Detach();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            _view?.Dispose();
            _view = null;

            // The click handler is removed before the avatar view is disposed.
            if (_avatarView != null) _avatarView.Click -= AvatarView_Click;
            _avatarView?.Dispose();
            _avatarView = null;

            _socialButtonView?.Dispose();
            _socialButtonView = null;

            _levelsText?.Dispose();
            _levelsText = null;

            _levelsLabel?.Dispose();
            _levelsLabel = null;

            _wordsText?.Dispose();
            _wordsText = null;

            _wordsLabel?.Dispose();
            _wordsLabel = null;

            _gamesText?.Dispose();
            _gamesText = null;

            _gamesLabel?.Dispose();
            _gamesLabel = null;

            _levelsContainer?.Dispose();
            _levelsContainer = null;
        }
    }
}
