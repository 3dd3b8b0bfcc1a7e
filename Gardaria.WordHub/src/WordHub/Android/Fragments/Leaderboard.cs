/*
 * Shows a ranked player list that can be filtered between friends and everyone and by period
 * (total, month, week, yesterday). Header and footer button rows request more rows upward,
 * downward, from the top or around the player's own row through LoadMore, and the footer can also
 * show a text message and a find-friends button. OnCreateView builds every view once and wraps the
 * header and footer in LinearLayout containers attached to the list, so their content is shown or
 * hidden by adding and removing child views. ViewWillAppear binds those visibilities to the view
 * model, ViewDidAppear restores the selected filters and subscribes to loading events, and
 * ViewDidDisappear unsubscribes.
 */
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Adapters;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using static Gardaria.GameManager;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Gardaria.WordHub.Android.Views;
using System;
using Math = System.Math;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;

namespace Gardaria.WordHub.Android.Fragments
{
	public class Leaderboard : BaseFragment<LeaderboardViewModel>
	{
		View _view;
		RadioButton _friendsButton;
		RadioButton _everyoneButton;
		Button _moreButtonFooter;
		Button _myRatingFooter;
		ListView _usersList;
		ProgressBar _progressBarFooter;
		ProgressBar _progressBarHeader;
		private ButtonListAdapter _buttonListAdapter;
		private Button _moreButtonHeader;
		private Button _topButtonHeader;
	    private LeaderboardType _type;
	    private bool _showFriends;
		private View _header;
		private View _footer;
		private View _footerText;
	    private TextView _footerTextView;
		private bool _showFindFriendsButton;
		private View _findFriendsFooter;
		private Button _findFriendsButton;
		private LinearLayout _headerView;
		private LinearLayout _footerView;

		public Leaderboard ()
		{
		}

		protected Leaderboard (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Everything below runs only on the first call; later calls return the cached view
			// with its handlers already attached.
			if (_view == null) {
				_view = inflater.Inflate (Resource.Layout.leaderboard, container, false);

				var defaultColor = Color.White.ToArgb ();
				var focusedColor = new Color (52, 152, 219).ToArgb ();

				// Header, footer and find-friends rows are three separate inflations of the same
				// button-row layout, each with a left button, a center progress bar and a right
				// button found by the same ids.
				_footer = inflater.Inflate (Resource.Layout.partialLeaderboardItemButtons, null);
				_header = inflater.Inflate (Resource.Layout.partialLeaderboardItemButtons, null);
				_footerText = inflater.Inflate(Resource.Layout.partialLeaderboardItemFooter, null);
				_findFriendsFooter = inflater.Inflate (Resource.Layout.partialLeaderboardItemButtons, null);
				// The find-friends row keeps only its right button; the center and left slots are
				// hidden.
				_findFriendsFooter.FindViewById<View>(Resource.Id.itemButtons_center).Visibility = ViewStates.Gone;
				_findFriendsFooter.FindViewById<View>(Resource.Id.itemButtons_leftButton).Visibility = ViewStates.Gone;
				_findFriendsButton = _findFriendsFooter.FindViewById<Button>(Resource.Id.itemButtons_rightButton);
				_findFriendsButton.Configure(ViewModel.AdditionalButton);
				_findFriendsButton.Click += FindFriendsButton_Click;

				_footerTextView = _footerText.FindViewById<TextView>(Resource.Id.text); 
				_moreButtonFooter = _footer.FindViewById<Button> (Resource.Id.itemButtons_leftButton);
				_moreButtonFooter.Configure(ViewModel.FooterLeftButton);
				_moreButtonFooter.Click += MoreButtonFooter_Click;

				_myRatingFooter = _footer.FindViewById<Button> (Resource.Id.itemButtons_rightButton);
				_myRatingFooter.Configure(ViewModel.FooterRightButton);
				_myRatingFooter.Click += MyRatingFooter_Click;

				_moreButtonHeader = _header.FindViewById<Button> (Resource.Id.itemButtons_leftButton);
				_moreButtonHeader.Configure(ViewModel.HeaderLeftButton);
				_moreButtonHeader.Click += MoreButtonHeader_Click;

				_topButtonHeader = _header.FindViewById<Button> (Resource.Id.itemButtons_rightButton);
				_topButtonHeader.Configure(ViewModel.HeaderRightButton);
				_topButtonHeader.Click += TopButtonHeader_Click;

				_view.FindViewById<RadioGroup> (Resource.Id.leaderboard_segmentedControl).CheckedChange += LeaderboardType_CheckedChange;

				// The first state set that matches wins: a button that is both enabled and checked
				// takes the blue focused color, and the wildcard set gives every other state
				// white.
				var states = new ColorStateList (new[] {
					new[] { global::Android.Resource.Attribute.StateEnabled,
						global::Android.Resource.Attribute.StateChecked
					}, StateSet.WildCard.ToArray ()
				}, new[] { defaultColor, focusedColor });

				_friendsButton = _view.FindViewById<RadioButton> (Resource.Id.leaderboard_friendsButton);
				_friendsButton.SetTextColor (states);
				_everyoneButton = _view.FindViewById<RadioButton> (Resource.Id.leaderboard_everyoneButton);
				_everyoneButton.SetTextColor (states);

				_view.FindViewById<RadioGroup> (Resource.Id.leaderboard_radioGroup).CheckedChange += Leaderboard_CheckedChange; 
				
				_usersList = _view.FindViewById<ListView> (Resource.Id.leaderboardFragment_list);

				_progressBarFooter = _footer.FindViewById<ProgressBar> (Resource.Id.itemButtons_center);
				_progressBarFooter.Indeterminate = true;
				_progressBarHeader = _header.FindViewById<ProgressBar> (Resource.Id.itemButtons_center);
				_progressBarHeader.Indeterminate = true;

				// These containers are added to the list once, and the header and footer
				// properties below only swap their children, so the list's own header and footer
				// views stay the same after setup.
				_headerView = new LinearLayout(Activity) {Orientation = Orientation.Vertical};
				_footerView = new LinearLayout(Activity) {Orientation = Orientation.Vertical};
				// Header and footer views are added before the adapter is assigned, which older
				// Android ListView versions require.
				_usersList.AddFooterView(_footerView);
				_usersList.AddHeaderView(_headerView);

				_buttonListAdapter = new ButtonListAdapter (Activity, ViewModel.List);
				_usersList.Adapter = _buttonListAdapter;
				// Initial visibility is applied here so the list has the right rows before
				// ViewWillAppear sets up the bindings.
				HeaderVisible = ViewModel.ShowHeader;
				FooterVisible = ViewModel.ShowFooter;
				// With transcript mode disabled the list does not scroll to the bottom when rows
				// arrive; scrolling is left to ViewModel_LoadingCompleted.
				_usersList.TranscriptMode = TranscriptMode.Disabled;
			}

			return _view;
		}

		void FindFriendsButton_Click (object sender, EventArgs e)
		{
			ViewModel.AdditionalButton.ClickCommand.Invoke();
		}
		
		/// <summary>
		/// The header's right button requests LoadButton.Top; the other three paging handlers below
		/// differ only in the LoadButton value they pass.
		/// </summary>
		async void TopButtonHeader_Click (object sender, EventArgs e)
		{
			await ViewModel.LoadMore(LeaderboardViewModel.LoadButton.Top);
		}

		async void MoreButtonHeader_Click (object sender, EventArgs e)
		{
			await ViewModel.LoadMore(LeaderboardViewModel.LoadButton.Upper);
		}

		async void MyRatingFooter_Click (object sender, EventArgs e)
		{
			await ViewModel.LoadMore(LeaderboardViewModel.LoadButton.Me);
		}

		async void MoreButtonFooter_Click (object sender, EventArgs e)
		{
			await ViewModel.LoadMore(LeaderboardViewModel.LoadButton.Lower);
		}
	    
        /// <summary>
        /// Maps the checked period button to a type, falling back to Total for any other id; for
        /// example the yesterday button gives Daily. The current friends filter in _showFriends is
        /// reused as it stands.
        /// </summary>
        async void LeaderboardType_CheckedChange (object sender, RadioGroup.CheckedChangeEventArgs e)
		{
		    _type = LeaderboardType.Total;
		    if (e.CheckedId == Resource.Id.leaderboard_radioButton_yesterday) {
		        _type = LeaderboardType.Daily;
		    } else if (e.CheckedId == Resource.Id.leaderboard_radioButton_thisWeek) {
		        _type = LeaderboardType.Weekly;
		    } else if (e.CheckedId == Resource.Id.leaderboard_radioButton_thisMonth) {
		        _type = LeaderboardType.Monthly;
		    } else if (e.CheckedId == Resource.Id.leaderboard_radioButton_total) {
		        _type = LeaderboardType.Total;
		    }

		    await ViewModel.ShowRating (_showFriends, _type);
		}

		async void Leaderboard_CheckedChange (object sender, RadioGroup.CheckedChangeEventArgs e)
		{
			// Any checked id other than the friends button means everyone; the period in _type is
			// reused.
			_showFriends = e.CheckedId == Resource.Id.leaderboard_friendsButton;

			await ViewModel.ShowRating (_showFriends, _type);	
		}

		protected override void ViewWillAppear ()
		{
			Binding
				.Add (() => HeaderVisible, () => ViewModel.ShowHeader)
				.Add (() => FooterVisible, () => ViewModel.ShowFooter)
				.Add (() => FooterText, () => ViewModel.Text)
				.Add (() => _moreButtonFooter.Visibility, () => ViewModel.FooterLeftButton.IsVisible 
					? ViewStates.Visible : ViewStates.Gone)
				.Add (() => _moreButtonHeader.Visibility, () => ViewModel.HeaderLeftButton.IsVisible
					? ViewStates.Visible : ViewStates.Gone)
				.Add (() => _topButtonHeader.Visibility, () => ViewModel.HeaderRightButton.IsVisible
					? ViewStates.Visible : ViewStates.Gone)
				.Add (() => _myRatingFooter.Visibility, () => ViewModel.FooterRightButton.IsVisible
					? ViewStates.Visible : ViewStates.Gone)
				.Add (() => _progressBarHeader.Visibility, () => ViewModel.IsLoadingHeader ? ViewStates.Visible : ViewStates.Gone)
				.Add (() => _progressBarFooter.Visibility, () => ViewModel.IsLoadingFooter ? ViewStates.Visible : ViewStates.Gone)
				.Add (() => ShowFindFriendsButton, () => ViewModel.AdditionalButton.IsVisible)
				;
			base.ViewWillAppear ();
		}

		protected override async void ViewDidAppear ()
		{
		    // A missing type in the view model falls back to Total.
		    _type = ViewModel.LeaderboardType ?? LeaderboardType.Total;
		    _showFriends = ViewModel.ShowFriendsOnly;

			// Setting Checked raises the radio groups' CheckedChange handlers when the selection
			// actually changes, and those call ShowRating themselves.
			if (_showFriends) {
				_friendsButton.Checked = true;
			} else {
				_everyoneButton.Checked = true;
			}

            if (_type == LeaderboardType.Total) 
			{
				_view.FindViewById<RadioButton> (Resource.Id.leaderboard_radioButton_total).Checked = true;
			} 
            else if (_type == LeaderboardType.Monthly) 
			{
				_view.FindViewById<RadioButton> (Resource.Id.leaderboard_radioButton_thisMonth).Checked = true;
			} 
			else if (_type == LeaderboardType.Weekly) 
			{
				_view.FindViewById<RadioButton> (Resource.Id.leaderboard_radioButton_thisWeek).Checked = true;
			} 
			else if (_type == LeaderboardType.Daily) 
			{
				_view.FindViewById<RadioButton> (Resource.Id.leaderboard_radioButton_yesterday).Checked = true;
			}
			// Subscribed on each appearance and removed in ViewDidDisappear; the two must stay
			// paired or a handler would run more than once per load.
			ViewModel.LoadingCompleted += ViewModel_LoadingCompleted;
			ViewModel.LoadingStarted += ViewModel_LoadingStarted;

			_buttonListAdapter.Update ();

            // A rating is requested here only when the view model has no type yet or a different
            // one; for example a null type, defaulted to Total above, triggers a load.
            if (!ViewModel.LeaderboardType.HasValue || ViewModel.LeaderboardType.Value != _type)
			    await ViewModel.ShowRating (_showFriends, _type);

			base.ViewDidAppear ();
		}

		public bool ShowFindFriendsButton
		{
			get
			{
				return _showFindFriendsButton;
			}
			set
			{
				// Removing first lets the setter run repeatedly without adding the row twice; when
				// shown, the row is appended at the end of the footer container and its button is
				// configured again from AdditionalButton.
				_showFindFriendsButton = value;
				_footerView.RemoveView(_findFriendsFooter);
				if (value)
				{
					_footerView.AddView(_findFriendsFooter);
					_findFriendsButton.Configure(ViewModel.AdditionalButton);
				}
			}
		}

		public bool FooterVisible 
		{
			get
			{
				return _usersList.FooterViewsCount != 0;
			}
			set
			{
				// Same remove-then-add pattern; the button row goes after any children already in
				// the container, so footer order depends on which setter ran last.
				_footerView.RemoveView(_footer);
				if (value)
				{
					_footerView.AddView(_footer);
				}
			}
		}

		public bool HeaderVisible 
		{
			get
			{
				return _usersList.HeaderViewsCount != 0;
			}
			set
			{
				_headerView.RemoveView(_header);
				if (value)
				{
					_headerView.AddView(_header);
				}
			}
		}

		/// <summary>
		/// The text row is shown only for text that is not null, empty or whitespace; for example "
		/// " hides the row while still storing the text in the text view.
		/// </summary>
		public string FooterText
		{
			get
			{
				return _footerTextView.Text;
			}
			set
			{
				_footerTextView.Text = value;
				_footerView.RemoveView(_footerText);
				if (!string.IsNullOrWhiteSpace(value))
				{
					_footerView.AddView(_footerText);
				}
			}
		}

		protected override void ViewDidDisappear ()
		{
			ViewModel.LoadingCompleted -= ViewModel_LoadingCompleted;
			ViewModel.LoadingStarted -= ViewModel_LoadingStarted;
			base.ViewDidDisappear ();
		}

		/// <summary>
		/// Both loading events refresh the adapter from the view model's list; completion also
		/// scrolls the list below.
		/// </summary>
		void ViewModel_LoadingStarted (object sender, System.EventArgs e)
		{
			_buttonListAdapter.Update ();
		}

		void ViewModel_LoadingCompleted (object sender, System.EventArgs e)
		{
			_buttonListAdapter.Update (); 

			// The scroll position is clamped to the last list index; for example MyPosition 57
			// with 40 items gives 39.
			if (ViewModel.MyPosition != null)
			{
				var position = Math.Min(ViewModel.MyPosition?? 0, ViewModel.List.Count - 1);
				//position less than list.Count!!!
				if (ViewModel.LastAction == LeaderboardViewModel.LoadButton.Me)
				{
					// For Me, the player's row is placed half the list's height below the list's
					// top edge.
					_usersList.SetSelectionFromTop(position, _usersList.Height / 2);
				}
				else if (ViewModel.LastAction == LeaderboardViewModel.LoadButton.Top)
				{
					// For Top, positions above 1 move one further, so 5 selects 6, while 0 or 1
					// select 0; ListView positions count the header container added at setup.
					_usersList.SetSelection(position > 1 ? position + 1 : 0);
				}
			}
		}

		/// <summary>
		/// The list and adapter are touched only while their Java peer is still live (non-zero
		/// Handle), since a disposed wrapper can no longer call into Java.
		/// </summary>
		public override void ViewUnloaded()
		{
			base.ViewUnloaded();
			if (_usersList != null && _usersList.Handle != IntPtr.Zero)
			{
				_usersList.InvalidateViews();
			}
			if (_buttonListAdapter != null && _buttonListAdapter.Handle != IntPtr.Zero)
			{
				_buttonListAdapter.Clear();
			}
		}

	}
}
