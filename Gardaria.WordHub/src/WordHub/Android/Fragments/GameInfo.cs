/*
 * Builds the match screen once and keeps it, wiring button clicks straight to view model commands
 * and grouping each player's image, image text and name label into an AvatarView. ViewWillAppear
 * registers bindings from GameInfoViewModel onto those widgets, so OnCreateView must have run
 * first or the bound fields are still null. RematchEnabled is itself a binding target that
 * restyles the rematch button. ViewDidDisappear clears the child view models that the bindings
 * filled in, and model change events only invalidate the cached root view.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Android.Views;
using static Gardaria.Games.WordHub.ViewModel.ActionButtonViewModel;
using Gardaria.Connect;
using Gardaria.Games.WordHub.Droid.Views;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Android.Views;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Common;

namespace Gardaria.WordHub.Android.Fragments
{
	/// <summary>
	/// Match screen: three round rows, both totals, two avatars, and play, give-up, rematch and
	/// share buttons. These are driven by bindings added in ViewWillAppear.
	/// </summary>
	public class GameInfo : BaseFragment<GameInfoViewModel>
	{
		Button _buttonGiveUp;
		
		View _playButtons;
		View _rematchButtons;
		
		/// <summary>
		/// _totalScores2 takes OppScore and _totalScores1 takes MyScore, per the bindings in
		/// ViewWillAppear.
		/// </summary>
		TextView _totalScores2;
		TextView _totalScores1;
		
		View _view;
		
		TextView _totalText;
		
		View _facebookShareButton;
		View _twitterShareButton;
		
		Button _playButton;
		Button _buttonRematch;
		
		/// <summary>
		/// _avatar1 is bound to MyPlayer and _avatar2 to OpponentPlayer.
		/// </summary>
		AvatarView _avatar1;
		AvatarView _avatar2;
		
		/// <summary>
		/// This assumes ViewModel.Rounds has at least three entries, one per row.
		/// </summary>
		RoundInfoItemView[] _roundItems = new RoundInfoItemView[GameInfoViewModel.ROUND_COUNT];

		public GameInfo ()
		{
		}

		/// <summary>
		/// The Xamarin.Android runtime uses this constructor when it wraps an existing Java
		/// instance; it only forwards the handle.
		/// </summary>
		protected GameInfo (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// The inflated tree is cached in _view, so a later OnCreateView returns the same views
			// and skips this block. Without the check, the click handlers below would be attached
			// again and fire more than once per tap.
			if (_view == null)
			{
				// attachToRoot is false because the fragment manager adds the returned view to the
				// container itself.
				_view = inflater.Inflate (Resource.Layout.GameInfo, container, false);
				
				// This order must match ViewModel.Rounds, because the bindings pair _roundItems[i]
				// with Rounds[i].
				_roundItems[0] = _view.FindViewById<RoundInfoItemView>(Resource.Id.roundsLayoutRoundOne);
				_roundItems[1] = _view.FindViewById<RoundInfoItemView>(Resource.Id.roundsLayoutRoundTwo);
				_roundItems[2] = _view.FindViewById<RoundInfoItemView>(Resource.Id.roundsLayoutRoundThree);
				
				_totalScores1 = _view.FindViewById<TextView>(Resource.Id.totalScoreText1);
				_totalScores2 = _view.FindViewById<TextView>(Resource.Id.totalScoreText2);			
				_totalText = _view.FindViewById<TextView>(Resource.Id.totalScoreLabel);
				
				_playButtons = _view.FindViewById<View>(Resource.Id.startButtons);

				_rematchButtons = _view.FindViewById<View>(Resource.Id.rematchButtons);
				_facebookShareButton = _view.FindViewById<View>(Resource.Id.buttonFacebook);
				_twitterShareButton = _view.FindViewById<View>(Resource.Id.buttonTwitter);
				
				_playButton = _view.FindViewById<Button>(Resource.Id.buttonPlay);
				ViewHelpers.SetButtonStyle(_playButton, ActionButtonType.Primary);
				
				_buttonGiveUp = _view.FindViewById<Button>(Resource.Id.buttonGiveup);
				ViewHelpers.SetButtonStyle(_buttonGiveUp, ActionButtonType.Decline);

				_buttonRematch = _view.FindViewById<Button>(Resource.Id.buttonRematch);
				ViewHelpers.SetButtonStyle(_buttonRematch, ActionButtonType.Secondary);
				
				// Each handler reads the ViewModel property at click time, so it calls whatever
				// model is current then, not one captured when the view was built.
				_playButton.Click += (s, e) => ViewModel.OnPlay();
				_buttonRematch.Click += (s, e) => ViewModel.OnRematch();
				_buttonGiveUp.Click += (s, e) => ViewModel.OnGiveUp();
				
				_twitterShareButton.Click += (s, e) => ViewModel.OnShare(SocialNetworks.Twitter);
				_facebookShareButton.Click += (s, e) => ViewModel.OnShare(SocialNetworks.Facebook);

				_avatar1 = new AvatarView(
					_view.FindViewById<ImageView>(Resource.Id.imageViewAvatar1), 
					_view.FindViewById<TextView>(Resource.Id.imageViewAvatar1Text), 
					_view.FindViewById<TextView>(Resource.Id.textViewAvatar1Name));
				
				_avatar2 = new AvatarView(
					_view.FindViewById<ImageView>(Resource.Id.imageViewAvatar2), 
					_view.FindViewById<TextView>(Resource.Id.imageViewAvatar2Text), 
					_view.FindViewById<TextView>(Resource.Id.textViewAvatar2Name));


				// Everything starts hidden. The bindings then reveal what the view model allows.
				_twitterShareButton.Visibility = _facebookShareButton.Visibility = _rematchButtons.Visibility
						= _playButton.Visibility = _playButtons.Visibility = _buttonGiveUp.Visibility = ViewStates.Gone;
			}
			
			return _view;
		}
		protected override void ViewWillAppear ()
		{
			// _playButtons visibility follows GiveUpButtonVisible, not PlayButtonVisible. The play
			// button inside it has its own flag.
			Binding
				.Add(() => _totalText.Text, () => ViewModel.TotalText)
				.Add(() => _totalScores1.Text, () => ViewModel.MyScore)
				.Add(() => _totalScores2.Text, () => ViewModel.OppScore)
				.Add(() => _buttonGiveUp.Visibility, () => ViewModel.GiveUpButtonVisible ? ViewStates.Visible : ViewStates.Gone)
				.Add(() => _playButtons.Visibility, () => ViewModel.GiveUpButtonVisible ? ViewStates.Visible : ViewStates.Gone)
				.Add(() => _playButton.Visibility, () => ViewModel.PlayButtonVisible ? ViewStates.Visible : ViewStates.Gone)
				.Add(() => _playButton.Enabled, () => ViewModel.PlayButtonEnabled)
				.Add(() => RematchEnabled, () => ViewModel.RematchEnabled)
				.Add(() => _rematchButtons.Visibility, () => ViewModel.RematchVisible ? ViewStates.Visible : ViewStates.Gone)
				.Add(() => _facebookShareButton.Visibility, () => ViewModel.ShareButtonVisible ? ViewStates.Visible : ViewStates.Gone)
				.Add(() => _twitterShareButton.Visibility, () => ViewModel.ShareButtonVisible ? ViewStates.Visible : ViewStates.Gone)
				.Add(() => _roundItems[0].ViewModel, () => ViewModel.Rounds[0])
				.Add(() => _roundItems[1].ViewModel, () => ViewModel.Rounds[1])
				.Add(() => _roundItems[2].ViewModel, () => ViewModel.Rounds[2])
				.Add(() => _avatar1.ViewModel, () => ViewModel.MyPlayer)
				.Add(() => _avatar2.ViewModel, () => ViewModel.OpponentPlayer);
			
			// The base call comes after every Add, so all bindings are registered by the time it
			// runs.
			base.ViewWillAppear ();
		}
		
		/// <summary>
		/// This only defers to the base class; nothing is bound or started here.
		/// </summary>
		protected override void ViewDidAppear ()
		{
			base.ViewDidAppear ();
		}
		
		/// <summary>
		/// Enabled shows the challenge style with the rematch label. Disabled shows the challenged
		/// style with the invited label.
		/// </summary>
		public bool RematchEnabled
		{
			// The button's own Enabled flag is the only store of this state, so the getter and the
			// early-return check both read it.
			get { return _buttonRematch.Enabled; }
			set
			{
				// Returning early when the value is unchanged skips restyling when the binding
				// pushes the same value again.
				if (_buttonRematch.Enabled == value)
					return;
			
				_buttonRematch.Enabled = value;
				if (value)
				{
					// The style is rebuilt from the button type on every real change, so toggling
					// back and forth always ends on the style that matches the current value.
					ViewHelpers.SetButtonStyle(_buttonRematch, ButtonStyleInfo.CreateButtonStyleInfo(ActionButtonType.Challenge));
					_buttonRematch.Text = GardariaResources.Current.GetString ("games_rematch");
				}
				else
				{
					ViewHelpers.SetButtonStyle(_buttonRematch, ButtonStyleInfo.CreateButtonStyleInfo(ActionButtonType.Challenged));
					_buttonRematch.Text = GardariaResources.Current.GetString ("playerInfo_invited");
				}
			}
		}

		protected override void ViewDidDisappear()
		{
			// Exceptions here are swallowed, so an unbinding failure cannot stop
			// base.ViewDidDisappear from running.
			try
			{
				// Nulling each child view model drops the round and player objects the bindings
				// assigned; the next ViewWillAppear assigns them again.
				_roundItems[0].ViewModel = null;
				_roundItems[1].ViewModel = null;
				_roundItems[2].ViewModel = null;
				
				_avatar1.ViewModel = null;
				_avatar2.ViewModel = null;

			}
			catch
			{
			}

			base.ViewDidDisappear();
		}
		
		protected override void ViewModel_ObjectChanged (object sender, EventArgs e)
		{
			// Change notifications can arrive before the view exists or after it is detached.
			if (View != null)
			{
				// Invalidate only asks for a redraw; widget values themselves change through the
				// bindings.
				View.Invalidate ();
			}
		}
	}
}
