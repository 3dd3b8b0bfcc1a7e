/*
 * An Android fragment for the new-game menu: single-player and multiplayer buttons, social sharing
 * buttons, a collapsible friend search bar, and a user list backed by the view model's list.
 * OnCreateView builds and wires the layout once and caches it, so later calls reuse the same view
 * tree. Search bar and loading events are attached in ViewDidAppear and detached in
 * ViewDidDisappear. The loading handlers run on the UI thread and swap one footer container
 * between a progress and More button footer and a message text footer.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Connect;
using Gardaria.CommonShared;
using Gardaria.Games.ViewModel.Screens;
using static Gardaria.Games.WordHub.ViewModel.ActionButtonViewModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Android.Adapters;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Fragments
{
	public class NewGameMenuView : BaseFragment<NewGameMenuViewModel>
	{
		/// <summary>
		/// Cached root view; while it is non-null, OnCreateView returns it without rebuilding or
		/// rewiring anything. OnDestroy disposes and clears it, so the next OnCreateView inflates a
		/// fresh layout.
		/// </summary>
		View _view;
		
		View _onlineGames;
		View _offlineGames;
		
		ListView _usersList;
		ButtonListAdapter _buttonListAdapter;
		
		Button _moreButton;
		
		ProgressBar _progressBar;
		
		/// <summary>
		/// _footer holds the progress bar and More button, and _footerText wraps this text view.
		/// After either loading handler runs, _footerView holds at most one of them.
		/// </summary>
		TextView _footerTextView;
		View _footerText;
		View _footer;
		
		SearchBarView _searchBar;
		
		View _socialButtons;
		
		View _offlineButtons;
		View _onlineButtons;
		
		/// <summary>
		/// Added once as the list's footer. The handlers swap its children instead of adding and
		/// removing list footers.
		/// </summary>
		LinearLayout _footerView;

		public NewGameMenuView ()
		{
		}

		/// <summary>
		/// Constructor the Xamarin.Android runtime uses when it wraps an existing Java instance.
		/// </summary>
		protected NewGameMenuView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			if (_view == null) {
				_view = inflater.Inflate (Resource.Layout.NewGameMenu, container, false);
				_usersList = _view.FindViewById<ListView> (Resource.Id.userslv);
				
				// Both footers are inflated with no parent, so they can later be added to and
				// removed from _footerView.
				_footer = inflater.Inflate (Resource.Layout.FooterView, null);
				_footerText = inflater.Inflate(Resource.Layout.FooterTextView, null);
				_footer.FindViewById<Button>(Resource.Id.button2).Visibility = ViewStates.Gone;  // extra button not being used
				_moreButton = _footer.FindViewById<Button>(Resource.Id.moreButton);
				_footerTextView = _footerText.FindViewById<TextView>(Resource.Id.footerTextView);
				ViewHelpers.Configure(_moreButton, ViewModel.FooterLeftButton);
				_moreButton.Click += MoreButton_Click;
				
				
				_progressBar = _footer.FindViewById<ProgressBar>(Resource.Id.progressBar1);
				_progressBar.Indeterminate = true;
				
				_footerView = new LinearLayout(Activity)
				{
					Orientation = Orientation.Vertical,
				};
				// On Android versions before 4.4, footer views must be added before the adapter is
				// set, so this call stays above the adapter assignment.
				_usersList.AddFooterView(_footerView);
				
				_buttonListAdapter = new ButtonListAdapter (Activity, ViewModel.List);
				_usersList.Adapter = _buttonListAdapter;
				
				_searchBar = new SearchBarView(Activity, _view.FindViewById<View>(Resource.Id.searchbarview), ViewModel);
				// The bar starts collapsed, so the menu buttons stay visible until a search is
				// opened.
				_searchBar.Collapse();
				
				_offlineButtons = _view.FindViewById<View>(Resource.Id.offlineButtons);
				// Indexes 0 and 1 require SinglePlayerButtons and MultiPlayerButtons to hold at
				// least two entries each, or these lines throw.
				_offlineButtons.FindViewById<WordhubButton>(Resource.Id.offlineButton1).ViewModel = ViewModel.SinglePlayerButtons[0];
				_offlineButtons.FindViewById<WordhubButton>(Resource.Id.offlineButton2).ViewModel = ViewModel.SinglePlayerButtons[1];
				
				_onlineButtons = _view.FindViewById<View>(Resource.Id.onlineButtons);
				_onlineButtons.FindViewById<WordhubButton>(Resource.Id.onlineButton1).ViewModel = ViewModel.MultiPlayerButtons[0];
				_onlineButtons.FindViewById<WordhubButton>(Resource.Id.onlineButton2).ViewModel = ViewModel.MultiPlayerButtons[1];
				
				_socialButtons = _view.FindViewById<View>(Resource.Id.socialButtons);
				using (var facebookButton = _socialButtons.FindViewById<View>(Resource.Id.btnFacebook)) {
					facebookButton.Click += ButtonFacebook_Click;
				}
				using (var googleButton = _socialButtons.FindViewById<View>(Resource.Id.btnGoogle)) {
					googleButton.Click += ButtonGoogle_Click;
				}
				using (var twitterButton = _socialButtons.FindViewById<View>(Resource.Id.btnTwitter)) {
					twitterButton.Click += ButtonTwitter_Click;
				}
				using (var sharingButton = _socialButtons.FindViewById<View>(Resource.Id.btnSharing)) {
					sharingButton.Click += ButtonSharing_Click;
				}
			}
			
			return _view;
		}

		private void ButtonSharing_Click (object sender, EventArgs e)
		{
			ViewModel.ShareButtonClicked(SocialNetworks.System);
		}

		private void ButtonTwitter_Click (object sender, EventArgs e)
		{
			ViewModel.ShareButtonClicked(SocialNetworks.Twitter);
		}

		private void ButtonGoogle_Click (object sender, EventArgs e)
		{
			ViewModel.ShareButtonClicked(SocialNetworks.GooglePlus);
		}

		private void ButtonFacebook_Click (object sender, EventArgs e)
		{
			ViewModel.ShareButtonClicked(SocialNetworks.Facebook);
		}

		private void SearchBar_Expanded (object sender, EventArgs e)
		{
			_socialButtons.Visibility = ViewStates.Gone;
			_offlineButtons.Visibility = ViewStates.Gone;
			_onlineButtons.Visibility = ViewStates.Gone;
		}

		private void SearchBar_Collapsed (object sender, EventArgs e)
		{
			_socialButtons.Visibility = ViewStates.Visible;
			_offlineButtons.Visibility = ViewStates.Visible;
			_onlineButtons.Visibility = ViewStates.Visible;
			
			// Collapsing clears the search: an empty query is sent so the list is no longer
			// filtered.
			ViewModel.FindFriends("");
		}
		
		private void SearchBar_SearchClicked(object sender, EventArgs e)
		{
			ViewModel.FindFriends(_searchBar.SearchText);
		}

		void MoreButton_Click (object sender, EventArgs e)
		{
			ViewModel.FooterLeftButton.ClickCommand();
		}
		
		protected override void ViewDidAppear ()
		{
			// Every subscription here has a matching removal in ViewDidDisappear, so repeated
			// appear and disappear cycles do not stack duplicate handlers.
			ViewModel.LoadingCompleted += ViewModel_LoadingCompleted;
			ViewModel.LoadingStarted += ViewModel_LoadingStarted;
			
			_searchBar.Collapsed += SearchBar_Collapsed;
			_searchBar.Expanded += SearchBar_Expanded;
			_searchBar.SearchClicked += SearchBar_SearchClicked;

			// Empty or whitespace text collapses the bar. Otherwise the earlier query stays and is
			// run again below.
			if (string.IsNullOrWhiteSpace (_searchBar.SearchText))
				_searchBar.Collapse();
			
			ViewModel.FindFriends(_searchBar.SearchText);
			base.ViewDidAppear();
		}
		
		protected override void ViewDidDisappear ()
		{
			_searchBar.HideKeyboard();

			_searchBar.Collapsed -= SearchBar_Collapsed;
			_searchBar.Expanded -= SearchBar_Expanded;
			_searchBar.SearchClicked -= SearchBar_SearchClicked;
			
			ViewModel.LoadingCompleted -= ViewModel_LoadingCompleted;
			ViewModel.LoadingStarted -= ViewModel_LoadingStarted;

			base.ViewDidDisappear();
		}

		void ViewModel_LoadingStarted (object sender, EventArgs e)
		{
			// Loading events are not assumed to arrive on the UI thread, so all view changes are
			// posted to it.
			DeviceHelper.RunOnUiThread(() =>
			{
				_buttonListAdapter.Update();
				_moreButton.Visibility = ViewStates.Gone;
				_progressBar.Visibility = ViewStates.Visible;
				
				// Both views are removed before _footer is added back. This leaves it present
				// exactly once, whatever the footer held before.
				_footerView.RemoveView(_footerText);
				_footerView.RemoveView(_footer);
				_footerView.AddView(_footer);
			});
		}

		void ViewModel_LoadingCompleted (object sender, EventArgs e)
		{
			DeviceHelper.RunOnUiThread(() =>
			{
				_progressBar.Visibility = ViewStates.Gone;
				// The More button shows only when the view model marks FooterLeftButton as
				// visible.
				_moreButton.Visibility = ViewModel.FooterLeftButton.IsVisible ? ViewStates.Visible : ViewStates.Gone;
				// With no message text, the text view is removed, and the progress footer too
				// unless it holds the More button. Otherwise the text view replaces the footer.
				if (string.IsNullOrWhiteSpace(ViewModel.Text))
				{
					_footerView.RemoveView(_footerText);
					if (!ViewModel.FooterLeftButton.IsVisible)
						_footerView.RemoveView(_footer);
				}
				else
				{
					// Both are removed first so the text footer ends up as the only child, shown
					// once.
					_footerView.RemoveView(_footer);
					_footerView.RemoveView(_footerText);
					_footerView.AddView(_footerText);
					_footerTextView.Text = ViewModel.Text;
				}
				
				_buttonListAdapter.Update();
			});
		}

		public override void ViewUnloaded ()
		{
			// A zero Handle means the Java peer is gone, so calls on those wrappers are skipped.
			if (_usersList != null && _usersList.Handle != IntPtr.Zero)
				_usersList.InvalidateViews();
			if (_buttonListAdapter != null && _buttonListAdapter.Handle != IntPtr.Zero)
				_buttonListAdapter.Clear();
			// Clearing the query makes the next ViewDidAppear collapse the bar and load the list
			// with no filter.
			if (_searchBar != null)
				_searchBar.SearchText = null;
			base.ViewUnloaded();
		}

		public override void OnDestroy ()
		{
			// Disposing and nulling the cached view forces OnCreateView to inflate and wire the
			// layout again.
			_view?.Dispose();
			_view = null;
			_searchBar?.OnDestroy();
			_searchBar = null;
			base.OnDestroy ();
		}
	}
}
