/*
 * Shows the end-of-round summary: both players' avatars, their points, found-word counts and
 * ratings, a list of answers, and share and show-answers buttons. OnCreateView inflates the layout
 * once, wires the click handlers and creates the answers adapter over the view model; later calls
 * reuse the cached view. Each ViewWillAppear binds view properties to view model values and
 * refreshes the adapter, and ViewDidDisappear clears the avatar view models. Button clicks only
 * forward to the view model, and its object-changed notifications refresh the answers list.
 */
using System;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Connect;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Adapters;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Android.Views;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.WordHub.Droid.Views;

namespace Gardaria.WordHub.Android.Fragments
{
	public class GameRoundInfo : BaseFragment<RoundInfoViewModel>
	{
		TextView _foundWordsText;
		TextView _scoreText;
		TextView _myScore;
		TextView _myFoundWords;
		TextView _oppScore;
		TextView _oppFoundWords;

		ListView _tableFoundWords;
		View _view;
		Button _allAnswersButton;
		bool _showAllAnswers = false;
		View _twitterShareButton;
		View _facebookShareButton;
		TextView _lookupDescription;

		Drawable _nonfoundWordDrawable;
		Drawable _foundWordDrawable;
		private AnswersAdapter _answersAdapter;
		private TextView _myTotalWords;
		private TextView _oppTotalWords;
		private TextView _ratingText;
		private TextView _myRating;
		private TextView _oppRating;
		private AvatarView _avatar1;
		private AvatarView _avatar2;

		public GameRoundInfo ()
		{
		}

		protected GameRoundInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The view is built only on the first call and cached in _view, so the click handlers
			// are attached once even if the fragment's view is requested again.
			if (_view == null) {
				_view = inflater.Inflate (Resource.Layout.gameRoundInfo, container, false);
				// A null inflate result returns null with _view still null, so the next
				// OnCreateView call tries to inflate again.
				if (_view == null) {
					return null;
					}
				
				_foundWordsText = _view.FindViewById<TextView> (Resource.Id.foundWordsText);
				_scoreText = _view.FindViewById<TextView> (Resource.Id.scoreText);
				_lookupDescription = _view.FindViewById<TextView> (Resource.Id.game_lookup_description);

				_myScore = _view.FindViewById<TextView> (Resource.Id.player_score1);
				_myFoundWords = _view.FindViewById<TextView> (Resource.Id.found_words1);
				_myTotalWords= _view.FindViewById<TextView> (Resource.Id.total_words1);
				_myRating = _view.FindViewById<TextView> (Resource.Id.player_rating1);
				_oppScore = _view.FindViewById<TextView> (Resource.Id.player_score2);
				_oppFoundWords = _view.FindViewById<TextView> (Resource.Id.found_words2);
				_oppTotalWords = _view.FindViewById<TextView>(Resource.Id.total_words2);
				_oppRating = _view.FindViewById<TextView> (Resource.Id.player_rating2);
				_ratingText = _view.FindViewById<TextView>(Resource.Id.ratingText);

				_tableFoundWords= _view.FindViewById<ListView> (Resource.Id.table_found_words);
				_allAnswersButton = _view.FindViewById<Button>(Resource.Id.gameRoundInfo_showAllAnswersButton);

				_allAnswersButton.Click += AllAnswersButton_Click;
				ViewHelpers.SetButtonStyle(_allAnswersButton, ActionButtonViewModel.ActionButtonType.TransparetnGrey);

				_twitterShareButton = _view.FindViewById<View>(Resource.Id.twitter_imageButton);
				_twitterShareButton.Click += TwitterShareButtonOnClick;

				_facebookShareButton = _view.FindViewById<View>(Resource.Id.facebook_imageButton);
				_facebookShareButton.Click += FacebookShareButtonOnClick;

				// Each avatar pairs an image view with a label; their view models are assigned in
				// ViewWillAppear, not here.
				_avatar1 = new AvatarView(_view.FindViewById<ImageView>(Resource.Id.gameRoundInfo_player1_image),
										  _view.FindViewById<TextView>(Resource.Id.gameRoundInfo_player1_label));
				_avatar2 = new AvatarView(_view.FindViewById<ImageView>(Resource.Id.gameRoundInfo_player2_image),
										  _view.FindViewById<TextView>(Resource.Id.gameRoundInfo_player2_label));
				// The hint text is set once at creation and is not among the bindings, so a later
				// change to LookUpHint is not shown.
				_lookupDescription.Text = ViewModel.LookUpHint;
				// _hintsLabel must be found here before ViewWillAppear binds HintsLabelVisible,
				// whose getter and setter both read it.
				_hintsLabel = _view.FindViewById<View>(Resource.Id.hintsLabel);

				_answersAdapter = new AnswersAdapter(Activity, ViewModel);
				_tableFoundWords.Adapter = _answersAdapter;
			}

			return _view;
		}

		private void FacebookShareButtonOnClick(object sender, EventArgs eventArgs)
		{
			ViewModel.OnShare(SocialNetworks.Facebook);
		}

		private void TwitterShareButtonOnClick(object sender, EventArgs eventArgs)
		{
			ViewModel.OnShare(SocialNetworks.Twitter);
		}

		private void AllAnswersButton_Click (object sender, EventArgs e)
		{
			ViewModel.OnShowAnswersClicked();
		}

		protected override void ViewWillAppear()
		{
			// Each Add pairs a view-side target with a view model expression. ShowOppResult and
			// HintsLabelVisible are targets so that their setters can toggle several views or map
			// a bool to a visibility. The button text switches between HideAnswersText and
			// ShowAnswersText with IsAllAnswersVisible.
			Binding
				.Add(() => _facebookShareButton.Visibility, () => ViewModel.IsShareButtonsVisible
																? ViewStates.Visible
																: ViewStates.Gone)
                .Add(() => _twitterShareButton.Visibility, () => ViewModel.IsShareButtonsVisible
																? ViewStates.Visible
																: ViewStates.Gone)
				.Add(() => ShowOppResult, () => ViewModel.IsOpponentAnswersVisible)
				.Add(() => _ratingText.Text, () => ViewModel.Labels.Rating)
				.Add(() => _foundWordsText.Text, () => ViewModel.Labels.Result)
				.Add(() => _scoreText.Text, () => ViewModel.Labels.Points)
				.Add(() => _myTotalWords.Text, () => ViewModel.Labels.Total) 
				.Add(() => _oppTotalWords.Text, () => ViewModel.Labels.Total)
				.Add(() => _myFoundWords.Text, () => ViewModel.MyStatistics.Result) 
				.Add(() => _oppFoundWords.Text, () => ViewModel.OppStatistics.Result) 
				.Add(() => _myRating.Text, () => ViewModel.MyStatistics.Rating)
				.Add(() => _oppRating.Text, () => ViewModel.OppStatistics.Rating) 
				.Add(() => _myScore.Text, () => ViewModel.MyStatistics.Points) 
				.Add(() => _oppScore.Text, () => ViewModel.OppStatistics.Points) 
				.Add(() => _avatar2.ViewModel, () => ViewModel.OpponentPlayer) 
				.Add(() => HintsLabelVisible, () => ViewModel.HintsLabelVisible)
				.Add(() => _allAnswersButton.Text, () => ViewModel.IsAllAnswersVisible 
					? ViewModel.HideAnswersText 
					: ViewModel.ShowAnswersText)
				;
			// Only the opponent's avatar is bound; the player's own avatar is assigned on each
			// appearance and cleared again in ViewDidDisappear.
			_avatar1.ViewModel = ViewModel.MyPlayer;
			_answersAdapter.Update();

			base.ViewWillAppear();
		}

		/// <summary>
		/// True shows the label and false sets Gone so it takes no space; the getter reports false
		/// for Invisible as well as for Gone.
		/// </summary>
		public bool HintsLabelVisible
		{
			get
			{
				return _hintsLabel.Visibility == ViewStates.Visible;
			}
			set
			{
				_hintsLabel.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// Any change to the view model object reloads the answers list through the adapter.
		/// </summary>
		protected override void ViewModel_ObjectChanged(object sender, EventArgs e)
		{
			_answersAdapter.Update();
		}

		protected override void ViewDidDisappear()
		{
			// Detaching the avatar view models here pairs with their assignment in ViewWillAppear.
			_avatar1.ViewModel = null;
			_avatar2.ViewModel = null;
			base.ViewDidDisappear();
		}

		bool _showOppResult;
		private View _hintsLabel;

		/// <summary>
		/// Hiding uses Invisible rather than Gone, so the opponent's four value fields keep their
		/// space in the layout and the views around them do not move.
		/// </summary>
		public bool ShowOppResult
		{
			get
			{
				return _showOppResult;
			}
			set
			{
				_showOppResult = value;
				_oppRating.Visibility = _oppScore.Visibility = _oppFoundWords.Visibility = 
					_oppTotalWords.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
			}
		}
	}
}
