/*
 * Shows a leaderboard (rating or points, friends only or everyone) as a list of player buttons
 * that is paged up or down 25 rows at a time. ShowRating stores the board choice and loads the
 * rows around the current player. The four header and footer buttons then call LoadMore to add
 * earlier rows, add later rows, jump to the top, or return to the player. LoadMore hides the
 * paging buttons and requests a range from the game manager. It drops any reply that a newer
 * request has replaced, turns each entry into a button, and recomputes the message text, button
 * visibility and MyPosition. LoadingStarted and LoadingCompleted surround loads for the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Screens
{
    public class LeaderboardViewModel : BaseNavigatingViewModel, IPlayerListViewModel
    {
        /// <summary>
        /// Page size for every request. A page that comes back with exactly 25 rows is also taken
        /// as a sign that more rows may exist below.
        /// </summary>
        private const int DefaultCount = 25;

        /// <summary>
        /// Id of the newest GetLeaderboard call. A reply whose id no longer matches is discarded,
        /// so an older, slower reply cannot overwrite a newer list.
        /// </summary>
        private string _lastRequest;
        private readonly WordHubGameFlow _gameFlow;
        private int _page;
        private bool _showFriendsOnly;
        /// <summary>
        /// Null until a load runs, and then LoadMore defaults it to Rating. ViewUnloaded sets it
        /// back to null.
        /// </summary>
        private GameManager.LeaderboardType? _leaderboardType;
        private bool _showHeader;
        private bool _showFooter;
        private bool _isLoadingFooter;
        private bool _isLoadingHeader;
        private bool _showScrollUpButton;
        private bool _showScrollDownButton;
        /// <summary>
        /// Set when the current player's entry appears in any loaded page. Only a LoadButton.Me
        /// load clears it. It decides which explanatory Text is shown.
        /// </summary>
        private bool _inRating;
        private string _text;

        public bool ShowHeader
        {
            get { return _showHeader; }
            set
            {
                if (_showHeader == value) return;
                _showHeader = value;
                OnPropertyChanged("ShowHeader");
            }
        }

        public bool ShowFooter
        {
            get { return _showFooter; }
            set
            {
                if (_showFooter == value) return;
                _showFooter = value;
                OnPropertyChanged("ShowFooter");
            }
        }

        public ActionButtonViewModel HeaderLeftButton { get; private set; }
        public ActionButtonViewModel HeaderRightButton { get; private set; }
        public ActionButtonViewModel FooterLeftButton { get; private set; }
        public ActionButtonViewModel FooterRightButton { get; private set; }

        public LeaderboardViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
            var resources = GardariaResources.Current;
            List = new ObservableCollection<IButton>();

            // The four paging buttons start hidden. LoadMore reveals them once it knows whether
            // rows exist above or below.
            HeaderLeftButton = ActionButtonViewModel.Create(resources.GetString("newGame_ScrollUpButton"), ActionButtonViewModel.ActionButtonType.Secondary, async () => await LoadMore(LoadButton.Upper));
            HeaderLeftButton.IsVisible = false;

            HeaderRightButton = ActionButtonViewModel.Create(resources.GetString("newGame_ScrollToTopButton"), ActionButtonViewModel.ActionButtonType.Secondary,  async () => await LoadMore(LoadButton.Top));
            HeaderRightButton.IsVisible = false;

            FooterLeftButton = ActionButtonViewModel.Create(resources.GetString("newGame_ScrollDownButton"), ActionButtonViewModel.ActionButtonType.Secondary,  async () => await LoadMore(LoadButton.Lower));
            FooterLeftButton.IsVisible = false;

            FooterRightButton = ActionButtonViewModel.Create(resources.GetString("newGame_ScrollToMyButton"), ActionButtonViewModel.ActionButtonType.Secondary,  async () => await LoadMore(LoadButton.Me));
            FooterRightButton.IsVisible = false;

            // LoadMore shows this when a friends-only board has fewer than 5 rows. It opens the
            // new-game menu, where friends can be searched.
            AdditionalButton = ActionButtonViewModel.Create(resources.GetString("leaderboard_FindFriends"), ActionButtonViewModel.ActionButtonType.Primary, () => TinyIoCContainer.Current.Resolve<WordHubGameFlow>().Show<NewGameMenuViewModel>());
            AdditionalButton.IsVisible = false;
            ShowFooter = true;
            // Friends-only is the default, so a LoadMore that runs without ShowRating uses the
            // friends board.
            _showFriendsOnly = true;
            _leaderboardType = null;

        }

        public ActionButtonViewModel AdditionalButton { get; set; }

        /// <summary>
        /// Stores the board type and the friends filter, then loads with Me so the request asks for
        /// the page around the player.
        /// </summary>
        public async Task ShowRating(bool showFriends, GameManager.LeaderboardType type)
        {
            _leaderboardType = type;
            _showFriendsOnly = showFriends;
            ShowHeader = false;
            ShowFooter = true;
            IsLoadingFooter = true;
            _page = 0;
            await LoadMore(LoadButton.Me);
        }

        /// <summary>
        /// Returns true when the list was updated. Returns false when the reply failed or a newer
        /// request replaced it.
        /// </summary>
        public async Task<bool> LoadMore(LoadButton button)
        {
             // Only Me keeps int.MaxValue, and it is sent together with the around-me flag set to
             // true.
             int start = int.MaxValue;
            _leaderboardType = _leaderboardType ?? GameManager.LeaderboardType.Rating;
            // Top and Me rebuild the list from scratch, so rows, scroll state and the find-friends
            // button are reset. Upper and Lower extend the rows already there.
            if(button == LoadButton.Top || button == LoadButton.Me)
            {
                _showScrollUpButton = false;
                _showScrollDownButton = false;
                if (button == LoadButton.Me)
                {
                    _inRating = false;
                }
                List.Clear();
                AdditionalButton.IsVisible = false;
            }
	        // All paging buttons stay hidden during the request. The end of this method shows them
	        // again based on the new list.
	        FooterLeftButton.IsVisible =FooterRightButton.IsVisible = HeaderRightButton.IsVisible = HeaderLeftButton.IsVisible = false;
            IsLoadingHeader = ((button == LoadButton.Upper) || button == LoadButton.Top);
            IsLoadingFooter = (button == LoadButton.Lower || button == LoadButton.Me);
            if (LoadingStarted != null)
            {
                LoadingStarted(this, EventArgs.Empty);
            }
            // Lower continues after the last row. For example, a last Order of 50 gives a start of
            // 51.
            if (button == LoadButton.Lower)
            {
                start = List[List.Count - 1].Order + 1;
            }
            else if (button == LoadButton.Upper)
            {
                // Upper asks for the 25 rows just before the first row. For example, a first Order
                // of 76 gives a start of 51, which covers rows 51 to 75.
                start = List[0].Order - DefaultCount;
            }
            else if (button == LoadButton.Top)
            {
                start = 1;
            }

            var request = System.Guid.NewGuid().ToString();
            _lastRequest = request;
            // A start below 1 is clamped to 1, and the count shrinks so the page still ends just
            // before the current first row. For example, a first Order of 10 gives a start of -15,
            // so the request is start 1 with count 25 + (-16) = 9, which covers rows 1 to 9.
            var result = await Core.Infrastructure.GameManager.GetLeaderboard(_leaderboardType.Value, ShowFriendsOnly, button == LoadButton.Me, start < 1 ? 1 : start, start < 1 ? DefaultCount + (start - 1) : DefaultCount);
            if (_lastRequest != request) return false;
            // Null means the request failed. Header and footer are hidden and the error screen is
            // shown. LoadingCompleted is still raised so the view stops waiting.
            if (result == null)
            {
                ShowHeader = ShowFooter = false;
                TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ShowErrorAndBack();
                if(LoadingCompleted != null)
                    LoadingCompleted(this, EventArgs.Empty);
                return false;
            }
            string valueFormat;
            if (LeaderboardType == GameManager.LeaderboardType.Rating)
            {
                valueFormat = GardariaResources.Current.GetString("statistics_description_rating");
            }
            else
            {
                valueFormat = GardariaResources.Current.GetString("statistics_description_points");
            }
            int insertIndex = 0;


            // After Upper, MyPosition is the index of the last inserted row, which sits just above
            // the old first row. After Lower, it is the old count, which is the index of the first
            // appended row. Otherwise it is null unless a Me load finds the player.
            if (button == LoadButton.Upper && result         .Count > 1)
            {

                MyPosition = result.Count - 1;

            }
            else if (button == LoadButton.Lower && result.Count > 1)
            {
                MyPosition = List.Count;
            }
            else
            {
                MyPosition = null;
            }
            foreach (var playerInfo in result)
            {
                var buttonViewModel = MenuButtonViewModel.CreateButtonViewModel(playerInfo, string.Format(valueFormat, playerInfo.ListValue));
                // Inserting at an increasing index keeps the server's order for the new rows in
                // front of the existing ones.
                if (button == LoadButton.Upper)
                {
                    List.Insert(insertIndex++, buttonViewModel);
                }
                else
                {
                    List.Add(buttonViewModel);
                }
                // Any page that contains the player sets _inRating. Only a Me load also points
                // MyPosition at the player's row.
                if (playerInfo.Me)
                {
                	if (button == LoadButton.Me)
                	{
                        MyPosition = List.Count - 1;
                	}
                    _inRating = true;
                }
            }
	        Text = null;
	        // On the friends points board with the player present, a zero value in this page's
	        // first row shows an invitation to earn the first points.
	        if (ShowFriendsOnly && _leaderboardType.Value == GameManager.LeaderboardType.Points && _inRating)
		    {
			    if(result.Count > 0)
			    {
				    if(result[0].ListValue == 0)
				    {
                        Text = GardariaResources.Current.GetString("leaderboard_BeTheFirstToEarnPoints");
				    }
			    }
		    }
            // On the global board without the player, the text explains why the player is missing.
            // This text wins over the invitation above.
            if (!_inRating && !ShowFriendsOnly)
            {
                if (_leaderboardType.Value == GameManager.LeaderboardType.Rating)
                {
                    Text = GardariaResources.Current.GetString("leaderboard_YouMustPlayGamesToGetRating");
                }
                else
                {
                    Text = GardariaResources.Current.GetString("leaderboard_YouHaveNoPointsForPeriod");
                }
            }
		    if(ShowFriendsOnly && List.Count < 5)
		    {
			    AdditionalButton.IsVisible = true;
		    }

		    // Scrolling up is offered while the first row's Order is above 1.
		    _showScrollUpButton = List.Count > 0 && List[0].Order > 1;
		    // An Upper load says nothing about rows below, so the earlier state is kept. Every
		    // other load infers more rows when a full page of 25 arrived.
		    _showScrollDownButton = (button != LoadButton.Upper ? result.Count == DefaultCount : _showScrollDownButton);

            // The jump-to-me button is hidden right after a Me load, because the list is already
            // built around the player.
            FooterRightButton.IsVisible = button != LoadButton.Me;
            FooterLeftButton.IsVisible = _showScrollDownButton;

		    HeaderLeftButton.IsVisible = _showScrollUpButton;
		    HeaderRightButton.IsVisible = _showScrollUpButton;
            // Each panel is shown only while it holds at least one visible button.
            ShowFooter = FooterLeftButton.IsVisible || FooterRightButton.IsVisible;
            ShowHeader = HeaderRightButton.IsVisible || HeaderLeftButton.IsVisible;
            IsLoadingHeader = IsLoadingFooter = false;
            LastAction = button;

		    if (LoadingCompleted != null)
		    {
		        LoadingCompleted(this, EventArgs.Empty);
		    }
		    return true;
	    }

        public int? MyPosition { get; set; }

        public IList<IButton> List { get; set; }

        public GameManager.LeaderboardType? LeaderboardType
        {
            get { return _leaderboardType; }
        }

        public bool ShowFriendsOnly
        {
            get { return _showFriendsOnly; }
        }

        public event EventHandler LoadingCompleted;
        public event EventHandler LoadingStarted;

        public bool IsLoadingFooter
        {
            get { return _isLoadingFooter; }
            set
            {
                if (_isLoadingFooter == value) return;
                _isLoadingFooter = value;
                OnPropertyChanged("IsLoadingFooter");
            }
        }

        public bool IsLoadingHeader
        {
            get { return _isLoadingHeader; }
            set
            {
                if (_isLoadingHeader == value) return;
                _isLoadingHeader = value;
                OnPropertyChanged("IsLoadingHeader");
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public LoadButton LastAction { get; private set; }

        public enum LoadButton
        {
            Upper,
            Lower,
            Me,
            Top
        }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            // A language change raises LoadingCompleted without a new request, so listeners
            // refresh against the existing rows.
            Subscribe<PrefferedLangChangedMessage>(_ => Update());
        }

        void Update()
        {
            if (LoadingCompleted != null)
                LoadingCompleted(this, EventArgs.Empty);
        }

        public override void ViewUnloaded()
        {
            // Restores the constructor's friends-only, no-type defaults and empties the list for
            // the next visit.
            _showFriendsOnly = true;
            _leaderboardType = null;
            List.Clear();
        }
    }
}
