/*
 * Shows a player's profile and statistics from PlayerStatisticsViewModel and forwards button and
 * row taps to it. OnCreateView inflates the layout once and finds the widgets. It wires click
 * handlers, each of which only invokes a view-model command or method. It also builds one labelled
 * table row per statistics item. UpdateView runs when the fragment appears and on every view-model
 * change notification. It refreshes the avatar, flag, rank icon, badge, buttons and rating texts,
 * and writes each item's value into the row at the same position. Rows must therefore exist before
 * UpdateView fills them. OnDestroy detaches the click handlers and disposes the cached widget
 * wrappers.
 */
namespace Gardaria.WordHub.Android.Fragments
{
	using System;
	using System.Collections.Generic;
	using global::Android.Content;
	using global::Android.App;
	using global::Android.Graphics;
	using global::Android.Graphics.Drawables;
	using global::Android.OS;
	using global::Android.Text;
	using global::Android.Text.Style;
	using global::Android.Views;
	using global::Android.Widget;
	using Gardaria.Games.ViewModel.Screens;
	using Gardaria.Games.WordHub.ViewModel;
	using Gardaria.WordHub.Android.Views;
	using Gardaria.WordHub.Android.Helpers;
	using Gardaria.WordHub.Android.Activities;
	using Gardaria.WordHub.Common;

	public class PlayerStatisticsView : BaseFragment<PlayerStatisticsViewModel>
	{
		View _view;
		TextView _textViewRank;
		TextView _textViewPoints;
		TextView _textViewCurrentRating;
		TextView _textViewBestRating;
		Button _playButton;
		Button _acceptButton;
		Button _declineButton;
		Button _addFriendButton;
		Button _blockButton;
		ImageView _badgeImage;
		View _completedGamesRow;
		View _singlePlayerGamesRow;
		WordhubButton _proButton;

		Button _myProfileButton;

		TableLayout _statisticsTable;

		ImageView _avatarView;
		TextView _playerNameView;

		ImageView _icon;
		TextView _iconDescription;
		ImageView _imageViewFlag;
		View _myButtons;

		public PlayerStatisticsView ()
		{
		}

		/// <summary>
		/// Constructor used by the Xamarin.Android runtime when it creates a managed wrapper for an
		/// existing Java object.
		/// </summary>
		protected PlayerStatisticsView (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
		/// <summary>
		/// Click handlers are attached here rather than on appear. Because _view is cached, this
		/// happens only once per fragment instance, and OnDestroy is where they are detached.
		/// </summary>
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (_view == null) {
				try {

					_view = inflater.Inflate (Resource.Layout.LayoutPlayerStatistics, container, false);

					_avatarView = _view.FindViewById<ImageView> (Resource.Id.avatarView);
					_playerNameView = _view.FindViewById<TextView> (Resource.Id.playerNameView);

					_playButton = _view.FindViewById<Button> (Resource.Id.playButton);
					_playButton.Click += PlayButton_Click;
					_addFriendButton = _view.FindViewById<Button> (Resource.Id.addFriendButton);
					_addFriendButton.Click += AddFriendButton_Click;
					_blockButton = _view.FindViewById<Button> (Resource.Id.blockButton);
					_blockButton.Click += BlockButton_Click;

					_myProfileButton = _view.FindViewById<Button> (Resource.Id.myProfileButton);
					_myProfileButton.Click += MyProfileButton_Click;

					_textViewRank = _view.FindViewById<TextView>(Resource.Id.textViewRank);
					_textViewPoints = _view.FindViewById<TextView>(Resource.Id.textViewPoints);
					_textViewCurrentRating = _view.FindViewById<TextView>(Resource.Id.textViewCurrentRating);
					_textViewBestRating = _view.FindViewById<TextView> (Resource.Id.textViewBestRating);

					_acceptButton = _view.FindViewById<Button> (Resource.Id.acceptFriendButton);
					_acceptButton.Click += AcceptButton_Click;
					_declineButton = _view.FindViewById<Button> (Resource.Id.declineFriendButton);
					_declineButton.Click += DeclineButton_Click;

					_completedGamesRow = _view.FindViewById<View> (Resource.Id.completedGamesRow);
					_completedGamesRow.Click += completedGamesView_Click;

					_singlePlayerGamesRow = _view.FindViewById<View> (Resource.Id.singlePlayerGamesRow);
					_singlePlayerGamesRow.Click += singleplayerView_Click;

					_proButton = _view.FindViewById<WordhubButton> (Resource.Id.buyProButton);
					_proButton.Text = ViewModel.BuyButton.Description;
					((global::Android.Views.View)_proButton).SetButtonStyle(ActionButtonViewModel.ActionButtonType.Success);
					_proButton.Click += ProButton_Click;
					_proButton.SetTextsGravity(GravityFlags.CenterHorizontal);

					_statisticsTable = _view.FindViewById<TableLayout> (Resource.Id.statisticsTable);

					_iconDescription = _view.FindViewById<TextView> (Resource.Id.iconDescription);
					_iconDescription.Visibility = ViewStates.Gone;
					_icon = _view.FindViewById<ImageView> (Resource.Id.icon);
					_icon.Visibility = ViewStates.Gone;

					_badgeImage = _view.FindViewById<ImageView> (Resource.Id.badgeImage);
					_badgeImage.Visibility = ViewStates.Gone;
					_imageViewFlag = _view.FindViewById<ImageView> (Resource.Id.flagImage);

					_myButtons = _view.FindViewById<View> (Resource.Id.myButtons);

					// Only labels are set here. Values are filled later by AddStatistics, which
					// relies on these rows keeping the same order.
					CreateStatisticsTable (inflater, ViewModel.PlayerStatisticsItems);
				} catch {
				}
			}

			return _view;
		}

		void PlayButton_Click (object sender, EventArgs e) {
			ViewModel.PlayButton.ClickCommand.Invoke ();
		}

		void AddFriendButton_Click (object sender, EventArgs e) {
			ViewModel.FriendButton.ClickCommand.Invoke ();
		}

		void BlockButton_Click (object sender, EventArgs e) {
			ViewModel.BlackListButton.ClickCommand.Invoke ();
		}

		void AcceptButton_Click (object sender, EventArgs e) {
			ViewModel.AcceptButton.ClickCommand.Invoke ();
		}

		void DeclineButton_Click(object sender, EventArgs e) {
			ViewModel.DeclineButton.ClickCommand.Invoke ();
		}

		protected override void ViewDidAppear ()
		{
			base.ViewDidAppear ();
			UpdateView ();
		}

		/// <summary>
		/// Each row is inserted at index 0, 1, 2 and so on, so with three items the rows end up
		/// first in the table in item order, ahead of any children the layout already had.
		/// </summary>
		private void CreateStatisticsTable (LayoutInflater inflater, ICollection<PlayerStatisticsItemViewModel> playerStatisticsItems) {
			int position = 0;
			foreach (PlayerStatisticsItemViewModel item in playerStatisticsItems) {
				View rowView = inflater.Inflate (Resource.Layout.PlayerStatisticsRow, null);
				_statisticsTable.AddView (rowView, position);

				rowView.FindViewById<TextView> (Resource.Id.textViewDescription).Text = item.Text;
				position++;
			}
		}

		protected override void ViewModel_ObjectChanged (object sender, EventArgs e)
		{
			UpdateView ();
		}

		private void MyProfileButton_Click (object sender, EventArgs e) {
			ViewModel.MyProfileButton.ClickCommand.Invoke ();
		}

		private void ProButton_Click (object sender, EventArgs e) {
			ViewModel.BuyButton_Clicked ();
		}

		private void completedGamesView_Click(object sender, EventArgs e) {
			ViewModel.CompletedGames_Clicked ();
		}

		private void singleplayerView_Click(object sender, EventArgs e) {
			ViewModel.SingleplayerGames_Clicked ();
		}

		/// <summary>
		/// Item i goes into child i of the table. If there are four items but only three children,
		/// the fourth value is dropped. A child without a textViewValue is skipped.
		/// </summary>
		private void AddStatistics (ICollection<PlayerStatisticsItemViewModel> statistics) {
			int position = 0;
			foreach (PlayerStatisticsItemViewModel item in statistics) {
				if (_statisticsTable.ChildCount > position) {
					View child = _statisticsTable.GetChildAt (position);
					if (child != null) {
						TextView textViewValue = child.FindViewById<TextView> (Resource.Id.textViewValue);
						if (textViewValue != null) {
							textViewValue.Text = item.Value;
						}
					}
				}
				position++;
			}
		}

		protected void UpdateView ()
		{
			// When PlayerInfo is null, the avatar and name keep whatever they showed before.
			if (ViewModel.PlayerInfo != null) {
				Utilities.SetImageBitmap (_avatarView, ViewModel.PlayerInfo.AvatarUrl, GardariaResources.Current.GetImageSource(GardariaResources.Images.DefaultAvatar));
				_playerNameView.Text = ViewModel.PlayerInfo.Name;
			}

			// An empty or whitespace flag clears the image as well as hiding it, so no stale flag
			// stays attached.
			if (string.IsNullOrWhiteSpace (ViewModel.Flag)) {
				_imageViewFlag.SetImageDrawable (null);
				_imageViewFlag.Visibility = ViewStates.Gone;
			} else {
				_imageViewFlag.SetImageDrawable (GardariaResources.Current.GetImageSource(ViewModel.Flag));
				_imageViewFlag.Visibility = ViewStates.Visible;
			}

			// The chained assignment shows or hides the rank icon and its description together.
			_iconDescription.Visibility = _icon.Visibility = (ViewModel.FriendRankVisible) ? ViewStates.Visible : ViewStates.Gone;
			_iconDescription.Text = ViewModel.FriendRankText;
			_iconDescription.SetTextColor (GardariaResources.Colors.StatisticsLabel);
			_icon.SetImageDrawable (ViewModel.FriendRankIcon);

			// The badge is visible only when an icon exists. Setting a null drawable also clears
			// it.
			_badgeImage.Visibility = (ViewModel.BadgeIcon != null) ? ViewStates.Visible : ViewStates.Gone;
			_badgeImage.SetImageDrawable (ViewModel.BadgeIcon);

			_proButton.Visibility = (ViewModel.BuyButton.IsVisible) ? ViewStates.Visible : ViewStates.Gone;

			// Each button is handed its matching view-model button. The same view-model buttons
			// supply the ClickCommand invoked by the click handlers above.
			_myProfileButton.Configure(ViewModel.MyProfileButton);
			_playButton.Configure (ViewModel.PlayButton);
			_addFriendButton.Configure (ViewModel.FriendButton);
			_blockButton.Configure (ViewModel.BlackListButton);
			_acceptButton.Configure (ViewModel.AcceptButton);
			_declineButton.Configure (ViewModel.DeclineButton);

			_textViewBestRating.TextFormatted = CreateText (ViewModel.BestRatingText, ViewModel.BestRatingValue);
			_textViewPoints.TextFormatted = CreateText(ViewModel.PointsText, ViewModel.PointsValue);
			_textViewCurrentRating.TextFormatted = CreateText (ViewModel.CurrentRatingText, ViewModel.CurrentRatingValue);
			_textViewRank.TextFormatted = CreateText (ViewModel.RankText, ViewModel.RankValue);

			this.AddStatistics (ViewModel.PlayerStatisticsItems);

			_myButtons.Visibility = ViewModel.CompletedGamesVisible ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Concatenates label and value and colours them separately. With text "Rank: " (length 6)
		/// and value "12", the label span covers 0 to 5 and the value span 6 to 8. Both arguments
		/// must be non-null, because their Length is read.
		/// </summary>
		private static Java.Lang.ICharSequence CreateText (string text, string value)
		{
			SpannableStringBuilder spannable = new SpannableStringBuilder (text + value);

			ForegroundColorSpan labelSpan = new ForegroundColorSpan (GardariaResources.Colors.StatisticsLabel);
			ForegroundColorSpan valueSpan = new ForegroundColorSpan (GardariaResources.Colors.StatisticsValue);

			spannable.SetSpan (labelSpan, 0, text.Length - 1, SpanTypes.InclusiveInclusive);
			spannable.SetSpan (valueSpan, text.Length, text.Length + value.Length, SpanTypes.InclusiveInclusive);

			return spannable;
		}

		/// <summary>
		/// Each handler is removed before its widget is disposed, and the fields are set to null.
		/// Any of these widgets may never have been assigned if inflation did not complete, so
		/// every one is null-checked.
		/// </summary>
		public override void OnDestroy ()
		{
			base.OnDestroy ();

			_imageViewFlag?.Dispose ();
			_imageViewFlag = null;

			_avatarView?.Dispose ();
			_avatarView = null;

			_playerNameView?.Dispose ();
			_playerNameView = null;

			_statisticsTable?.Dispose ();
			_statisticsTable = null;

			_iconDescription?.Dispose ();
			_iconDescription = null;

			_icon?.Dispose ();
			_icon = null;

			_badgeImage?.Dispose ();
			_badgeImage = null;

			if (_playButton != null)
			{
				_playButton.Click -= PlayButton_Click;
				_playButton.Dispose ();
				_playButton = null;
			}

			if (_addFriendButton != null)
			{
				_addFriendButton.Click -= AddFriendButton_Click;
				_addFriendButton.Dispose ();
				_addFriendButton = null;
			}

			if (_blockButton != null)
			{
				_blockButton.Click -= BlockButton_Click;
				_blockButton.Dispose ();
				_blockButton = null;
			}

			if (_myProfileButton != null)
			{
				_myProfileButton.Click -= MyProfileButton_Click;
				_myProfileButton.Dispose ();
				_myProfileButton = null;
			}

			if (_acceptButton != null) {
				_acceptButton.Click -= AcceptButton_Click;
				_acceptButton?.Dispose ();
				_acceptButton = null;
			}

			if (_declineButton != null) {
				_declineButton.Click -= DeclineButton_Click;
				_declineButton?.Dispose ();
				_declineButton = null;
			}
				
			if (_completedGamesRow != null)
			{
				_completedGamesRow.Click -= completedGamesView_Click;
				_completedGamesRow?.Dispose();
				_completedGamesRow = null;
			}

			if (_singlePlayerGamesRow != null)
			{
				_singlePlayerGamesRow.Click -= singleplayerView_Click;
				_singlePlayerGamesRow?.Dispose();
				_singlePlayerGamesRow = null;
			}

			if (_proButton != null) {
				_proButton.Click -= ProButton_Click;
				_proButton?.Dispose ();
				_proButton = null;
			}

			_textViewRank?.Dispose();
			_textViewPoints?.Dispose();
			_textViewCurrentRating?.Dispose();
			_textViewBestRating?.Dispose();

			_myButtons?.Dispose ();
			_myButtons = null;
			
			_view?.Dispose ();
			_view = null;
		}

	}
}
