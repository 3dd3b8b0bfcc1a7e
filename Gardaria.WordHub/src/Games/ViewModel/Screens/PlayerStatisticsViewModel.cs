/*
 * Builds the profile screen for one player from a PlayerInfo. Assigning PlayerInfo moves the
 * ObjectChanged subscription to the new player and calls SetPlayer, which recomputes every label,
 * icon and button visibility from that player and the pro state. The button handlers call
 * GameManager or the game flow and then SetPlayer again. ViewDidAppear renews full statistics once
 * per player for pro users and, for others, counts views in Storage to raise the purchase prompt.
 * Initialize has to run before any PlayerInfo is set, since SetPlayer writes to the buttons and
 * statistics rows it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using Gardaria.Connect.Enums;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Screens
{
    /// <summary>
    /// Profile screen for any player, including the current one. It drives the rating fields, the
    /// seven statistics rows and the invite, accept, decline, friend, block and pro-purchase
    /// buttons from one PlayerInfo.
    /// </summary>
    public class PlayerStatisticsViewModel : BaseNavigatingViewModel
    {
        /// <summary>
        /// Game flow used for the pro check, navigation, yes/no dialogs, the loading indicator and
        /// starting online games.
        /// </summary>
        private WordHubGameFlow _gameFlow;

        /// <summary>
        /// Player currently shown; SetPlayer and every click handler read it, and it returns to
        /// null when the view unloads.
        /// </summary>
        private PlayerInfo _playerInfo;

        private string _buyButtonText;
        private string _buyButtonDescription;
        private bool _showBuyButton;

        /// <summary>
        /// Each Text field holds a localized label set once in Initialize, while the matching Value
        /// field is rewritten by SetPlayer for every player.
        /// </summary>
        private string _currentRatingText;
        private string _currentRatingValue;

        private string _bestRatingText;
        private string _bestRatingValue;

        private string _pointsText;
        private string _pointsValue;

        private string _rankText;
        private string _rankValue;

        private string _myProfileText;
        private bool _showMyProfileButton;
        /// <summary>
        /// Copy of PlayerInfo.Me taken in the last SetPlayer, choosing between the own-profile and
        /// opponent layouts.
        /// </summary>
        private bool _me;

        /// <summary>
        /// Displayed statistics items.
        /// Contains numWins, highestRoundWordCount, highestGameWordCount, highestRoundScore, highestGameScore, numSeedwordsFound, numWordsLookedUpInTFD.
        /// </summary>
        private IDictionary<string, PlayerStatisticsItemViewModel> _playerStatisticsItems;

        /// <summary>
        /// For another player exactly one of the first two is true; on the own profile both are
        /// false.
        /// </summary>
        private bool _hasInvitation;
        private bool _commonOpponentButton;
        private bool _completedGamesVisible;
        private bool _statisticsLoaded;

        private bool _friendRankVisible;
        private Drawable _friendRankIcon;
        private Drawable _badgeIcon;
        private string _friendRankText;

        /// <summary>
        /// Mark which path raised the purchase prompt: the reminder in ViewDidAppear or the
        /// completed games link. Whichever path sets one clears the other.
        /// </summary>
        private bool _fromReminder;
        private bool _fromCompletedGames;

        /// <summary>
        /// Only builds the controls; no player is set yet, so SetPlayer has not run and every
        /// button stays hidden.
        /// </summary>
        public PlayerStatisticsViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
            Initialize();
        }

        /// <summary>
        /// All buttons start hidden, which leaves SetPlayer as the one place that decides which of
        /// them appear.
        /// </summary>
        private void Initialize()
        {
            var resources = GardariaResources.Current;

            CurrentRatingText = resources.GetString("statistics_rating", "");
            BestRatingText = resources.GetString("statistics_bestrating", "");
            RankText = resources.GetString("statistics_rank", "");
            PointsText = resources.GetString("statistics_points", "");

            // BuyButton.IsVisible later doubles as the last pro state SetPlayer saw, which
            // ViewDidAppear compares with the current one.
            BuyButton = new ActionButtonViewModel
            {
                Title = resources.GetString("statistics_pro_title"),
                Description = resources.GetString("statistics_pro_text"),
                ButtonType = ActionButtonViewModel.ActionButtonType.Action,
                ClickCommand = GetCommand(BuyButton_Clicked),
                IsVisible = false
            };

            AcceptButton = new ActionButtonViewModel
            {
                Title = resources.GetString("notification_accept"),
                ButtonType = ActionButtonViewModel.ActionButtonType.Play,
                ClickCommand = GetCommand(AcceptButton_Clicked),
                IsVisible = false
            };

            DeclineButton = new ActionButtonViewModel
            {
                Title = resources.GetString("notification_decline"),
                ButtonType = ActionButtonViewModel.ActionButtonType.Gray,
                ClickCommand = GetCommand(DeclineButton_Clicked),
                IsVisible = false
            };

            FriendButton = new ActionButtonViewModel
            {
                ButtonType = ActionButtonViewModel.ActionButtonType.White,
                ClickCommand = GetCommand(FriendButton_Clicked),
                IsVisible = false
            };

            BlackListButton = new ActionButtonViewModel
            {
                ButtonType = ActionButtonViewModel.ActionButtonType.Block,
                ClickCommand = GetCommand(BlackListButton_Clicked),
                IsVisible = false
            };

            MyProfileButton = new ActionButtonViewModel
            {
                Title = resources.GetString("playerInfo_profile"),
                ButtonType = ActionButtonViewModel.ActionButtonType.White,
                ClickCommand = GetCommand(MyProfileButton_Clicked),
                IsVisible = false
            };

            // The play button gets no title here; SetPlayer passes it the player through
            // SetPlayerInfo before showing it.
            PlayButton = new ActionButtonViewModel
            {
                ClickCommand = GetCommand(PlayButton_Clicked),
                IsVisible = false,
            };

            // The keys here are the ones SetPlayer and ClearStatistics index by name; a renamed
            // key would throw KeyNotFoundException there.
            _playerStatisticsItems = new Dictionary<string, PlayerStatisticsItemViewModel>
            {
                { "games", new PlayerStatisticsItemViewModel { Text = resources.GetString("statistics_numWins") + "/" + resources.GetString("statistics_numGames") } },
                { "highestRoundWordCount", new PlayerStatisticsItemViewModel { Text = resources.GetString("statistics_highestRoundWordCount") } },
                { "highestGameWordCount", new PlayerStatisticsItemViewModel { Text = resources.GetString("statistics_highestGameWordCount") } },
                { "highestRoundScore", new PlayerStatisticsItemViewModel { Text = resources.GetString("statistics_highestRoundScore") } },
                { "highestGameScore", new PlayerStatisticsItemViewModel { Text = resources.GetString("statistics_highestGameScore") } },
                { "numSeedwordsFound", new PlayerStatisticsItemViewModel { Text = resources.GetString("statistics_numSeedwordsFound") } },
                { "numWordsLookedUpInTFD", new PlayerStatisticsItemViewModel { Text = resources.GetString("statistics_numWordsLookedUpInTFD"), ShowSeparator = false } },
            };
            // The list is built once so the view binds to the same item objects that SetPlayer
            // later updates in place.
            _playerStatisticsItemsList = _playerStatisticsItems.Values.ToList();

            // No cup and no rank text until SetPlayer finds a friend rank between 1 and 3.
            FriendRankIcon = null;
            FriendRankVisible = false;
        }

        /// <summary>
        /// Returns the action unchanged, so each ClickCommand holds the handler method itself.
        /// </summary>
        private static Action GetCommand(Action action)
        {
            return action;
        }

        private void BlackListButton_Clicked()
        {
            // Each action toggles the current state, then SetPlayer relabels the buttons from the
            // updated player info.
            if (_playerInfo.IsBlocked)
                Core.Infrastructure.GameManager.Unblock(_playerInfo);
            else
                Core.Infrastructure.GameManager.Block(_playerInfo);

            SetPlayer();
        }

        private void FriendButton_Clicked()
        {
            // On networks other than the two checked in SetPlayer the friend button is hidden for
            // existing friends, so from such profiles this handler can only add a friend.
            if (_playerInfo.IsFriend)
                Core.Infrastructure.GameManager.RemoveFriend(_playerInfo);
            else
                Core.Infrastructure.GameManager.AddFriend(_playerInfo);

            SetPlayer();
        }

        /// <summary>
        /// The game flow receives the player to invite; SetPlayer then refreshes the buttons from
        /// the same player info.
        /// </summary>
        private void PlayButton_Clicked()
        {
            _gameFlow.OnInvitePlayer(_playerInfo);
            SetPlayer();
        }

        /// <summary>
        /// A null player makes the click do nothing. The game view model is resolved from the
        /// container before the start request is made.
        /// </summary>
        private async void AcceptButton_Clicked()
        {
            if (_playerInfo != null)
            {
                var viewModel = TinyIoCContainer.Current.Resolve<GameViewModel>();
                // The game is started in the language the invitation came with; a null response or
                // missing game info falls back to the error screen.
                var resp = await Core.Infrastructure.GameManager.StartNewGame(_playerInfo.Id, _playerInfo.InvitationLang);
                if (resp != null && resp.GameInfo != null)
                {
                    // Game info is set before PlayOnline so the flow receives a view model that
                    // already holds the started game.
                    viewModel.SetGameInfo(resp.GameInfo);
                    _gameFlow.PlayOnline(viewModel);
                }
                else
                    _gameFlow.ShowErrorAndBack();
            }
        }

        /// <summary>
        /// The decline request is awaited, so SetPlayer runs only after it completes.
        /// </summary>
        private async void DeclineButton_Clicked()
        {
            await Core.Infrastructure.GameManager.DeclineInvitation(_playerInfo.Id);
            SetPlayer();
        }

        /// <summary>
        /// Reachable only from the own profile, since SetPlayer shows this button just when the
        /// player is Me.
        /// </summary>
        private void MyProfileButton_Clicked()
        {
            _gameFlow.ShowProfile();
        }

        /// <summary>
        /// Public, and also called by AskToPurchase after a yes answer. The product id comes from
        /// the resource strings, and the request message is published without waiting for its
        /// outcome.
        /// </summary>
        public void BuyButton_Clicked()
        {
            // Both origin flags are cleared so a purchase started from this button is not
            // attributed to the reminder or completed games.
            _fromCompletedGames = false;
            _fromReminder = false;

            TinyIoCContainer.Messenger.PublishAsync(new PurchaseRequestMessage(this, GardariaResources.Current.GetString("sku_pro_version")));
        }

        /// <summary>
        /// The origin flags are set before the prompt can appear, so a prompt raised here is marked
        /// as coming from completed games.
        /// </summary>
        public void CompletedGames_Clicked()
        {
            _fromReminder = false;
            _fromCompletedGames = true;

            // Pro players go straight to the game list; others get the purchase prompt instead.
            if (_gameFlow.IsPro)
                _gameFlow.Show<GameListViewModel>();
            else
                AskToPurchase();
        }

        /// <summary>
        /// Opens the levels screen with no pro check.
        /// </summary>
        public void SingleplayerGames_Clicked()
        {
            _gameFlow.Show<LevelsViewModel>();
        }

        private void AskToPurchase()
        {
            // Pro players are never asked.
            if (!_gameFlow.IsPro)
                _gameFlow.AskYesNo(GardariaResources.Current.GetString("purchases_pro"), GardariaResources.Current.GetString("purchases_pro_title"),
                    result =>
                    {
                        // Any answer resets the reminder counter, so the prompt returns only after
                        // five more views.
                        Storage.PutInt("PlayerStatisticsShows", 0);

                        // A null answer counts as no, so only an explicit yes starts the purchase.
                        if (result ?? false)
                            BuyButton_Clicked();
                    });
        }

        /// <summary>
        /// Subscribed only to the PlayerInfo currently assigned, so any ObjectChanged from it
        /// redraws the whole screen.
        /// </summary>
        private void PlayerInfo_ObjectChanged(object sender, EventArgs e)
        {
            SetPlayer();
        }

        /// <summary>
        /// Recomputes all displayed state from _playerInfo and the pro flag. It runs from the
        /// PlayerInfo setter, the button handlers, the player change event and ViewDidAppear, and
        /// ends with one ObjectChanged notification for the view.
        /// </summary>
        private void SetPlayer()
        {
            // Buttons keep their last state while no player is set, for example after the view was
            // unloaded.
            if (_playerInfo == null)
                return;

            // Shown only to non-pro players; ViewDidAppear relies on this to spot a purchase made
            // while the screen was open.
            BuyButton.IsVisible = !_gameFlow.IsPro;

            _me = _playerInfo.Me;
            MyProfileButton.IsVisible = _me;
            // The own profile shows no social badge; other players show the badge of their social
            // network.
            if (_me)
                BadgeIcon = null;
            else
                BadgeIcon = GardariaResources.Current.GetImageSource(ResourceHelper.GetSocialBadge(_playerInfo.SocialNetwork));

            // Only friend ranks 1 to 3 get a cup; 1 is gold, 2 silver, 3 bronze, and anything else
            // hides the rank.
            if (_playerInfo.FriendRank > 0 && _playerInfo.FriendRank < 4)
            {
                string cupIcon;
                if (_playerInfo.FriendRank == 1)
                    cupIcon = GardariaResources.Images.GoldCup;
                else if (_playerInfo.FriendRank == 2)
                    cupIcon = GardariaResources.Images.SilverCup;
                else
                    cupIcon = GardariaResources.Images.BronzeCup;

                FriendRankIcon = GardariaResources.Current.GetImageSource(cupIcon);
                FriendRankVisible = true;
                // The string key is built from the rank, for example rank 2 reads friendRank2.
                FriendRankText = GardariaResources.Current.GetString("friendRank" + _playerInfo.FriendRank);
            }
            else
            {
                FriendRankIcon = null;
                FriendRankVisible = false;
                FriendRankText = null;
            }

            if (!_me)
            {
                // A pending invitation replaces the play, friend and block buttons with accept and
                // decline; the two sets are never shown together.
                HasInvitation = _playerInfo.InvitationLang != null;
                // Opponent actions are offered exactly when no invitation is pending.
                CommonOpponentButton = !HasInvitation;

                if (!HasInvitation)
                {
                    PlayButton.SetPlayerInfo(_playerInfo);

                    // The label names the opposite of the current state; for example, a player who
                    // is already a friend shows the remove-friend text.
                    FriendButton.Title = _playerInfo.IsFriend ?
                        GardariaResources.Current.GetString("playerInfo_removeFriend") :
                        GardariaResources.Current.GetString("playerInfo_addFriend");

                    BlackListButton.Title = _playerInfo.IsBlocked ?
                        GardariaResources.Current.GetString("playerInfo_removeBlock") :
                        GardariaResources.Current.GetString("playerInfo_addBlock");
                }
                else
                {
                    // Only the accept button receives the player; the decline handler reads
                    // _playerInfo directly.
                    AcceptButton.SetPlayerInfo(_playerInfo);
                }
            }
            else
            {
                // The own profile hides accept, decline, play, friend and block buttons alike.
                HasInvitation = false;
                CommonOpponentButton = false;
            }

            // Negative values mean unknown and show as "?". Non-pro players also see "?" for best
            // rating and all statistics.
            if (_gameFlow.IsPro)
            {
                // Appending to an empty string turns the number into text; for example, a rating
                // of 1500 shows as 1500 and -1 shows as ?.
                CurrentRatingValue = _playerInfo.Rating >= 0 ? "" + _playerInfo.Rating : "?";
                BestRatingValue = _playerInfo.BestRating >= 0 ? "" + _playerInfo.BestRating : "?";
                PointsValue = _playerInfo.Points >= 0 ? "" + _playerInfo.Points : "?";
                RankValue = _playerInfo.Rank >= 0 ? "" + _playerInfo.Rank : "?";

                // Rows are filled only when the player info carries statistics; otherwise every
                // row falls back to question marks.
                if (_playerInfo?.Statistics != null)
                {
                    _playerStatisticsItems["games"].Value = _playerInfo.Statistics.NumWins + "/" + _playerInfo.Statistics.NumGames;
                    _playerStatisticsItems["highestRoundWordCount"].Value = "" + _playerInfo.Statistics.HighestRoundWordCount;
                    _playerStatisticsItems["highestGameWordCount"].Value = "" + _playerInfo.Statistics.HighestGameWordCount;
                    _playerStatisticsItems["highestRoundScore"].Value = "" + _playerInfo.Statistics.HighestRoundScore;
                    _playerStatisticsItems["highestGameScore"].Value = "" + _playerInfo.Statistics.HighestGameScore;
                    _playerStatisticsItems["numSeedwordsFound"].Value = "" + _playerInfo.Statistics.NumSeedwordsFound;
                    _playerStatisticsItems["numWordsLookedUpInTFD"].Value = "" + _playerInfo.Statistics.NumWordsLookedUpInTfd;
                }
                else
                    ClearStatistics();
            }
            else
            {
                // Rating, points and rank behave exactly as in the pro branch.
                CurrentRatingValue = _playerInfo.Rating >= 0 ? "" + _playerInfo.Rating : "?";
                BestRatingValue = "?";
                PointsValue = _playerInfo.Points >= 0 ? "" + _playerInfo.Points : "?";
                RankValue = _playerInfo.Rank >= 0 ? "" + _playerInfo.Rank : "?";
                ClearStatistics();
            }

            // Visibility is assigned after both flags are final so the visible buttons follow the
            // branch taken above.
            AcceptButton.IsVisible = DeclineButton.IsVisible = HasInvitation;
            // For example, with an invitation pending, accept and decline show while play and
            // block hide; with none, the reverse.
            PlayButton.IsVisible = BlackListButton.IsVisible = CommonOpponentButton;
            // On other networks an existing friend cannot be removed here, so the button is hidden
            // for them.
            FriendButton.IsVisible = CommonOpponentButton && (_playerInfo.SocialNetwork == SocialNetworks.Gardaria ||
                _playerInfo.SocialNetwork == SocialNetworks.Unknown || !_playerInfo.IsFriend);

            // The completed games link is offered only on the own profile.
            CompletedGamesVisible = _me;

            // Passing the method name signals the view to read every bound property again.
            OnObjectChanged(nameof(SetPlayer));
        }

        /// <summary>
        /// While the view is shown, each preferred language change message raises ObjectChanged so
        /// the view redraws its texts.
        /// </summary>
        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            Subscribe<PrefferedLangChangedMessage>(_ => OnObjectChanged(nameof(ViewWillAppear)));
        }

        public override async void ViewDidAppear()
        {
            // A mismatch means the pro state changed while this screen was open, so the fields are
            // redrawn.
            if (BuyButton.IsVisible != AppEnvironment.PlayerData.IsPro) // purchased while were in this screen
                SetPlayer();

            // Full statistics are fetched once per player; setting PlayerInfo resets the flag.
            if (AppEnvironment.PlayerData.IsPro && !_statisticsLoaded)
            {
                // The flag is set before the await, so an appearance while the renew is still
                // pending does not start a second request.
                _statisticsLoaded = true;
                // The loading indicator covers only the renew request.
                _gameFlow.ViewManager.IsLoading = true;
                await Core.Infrastructure.GameManager.RenewPlayerInfo(_playerInfo);
                _gameFlow.ViewManager.IsLoading = false;
            }

            // Pro players never reach the reminder counter.
            if (AppEnvironment.PlayerData.IsPro)
                return;
            // Each view by a non-pro player counts up; from the fifth on the purchase prompt
            // appears until an answer resets the count.
            var shows = Storage.GetInt("PlayerStatisticsShows", 0);
            // For example, a stored count of 4 becomes 5 and triggers the prompt; answering resets
            // it to 0, so the next prompt comes on the fifth view after that.
            shows++;
            Storage.PutInt("PlayerStatisticsShows", shows);

            if (shows >= 5)
            {
                _fromReminder = true;
                _fromCompletedGames = false;
                AskToPurchase();
            }
        }

        /// <summary>
        /// Resets every row to question marks; the games row uses ?/? to keep its wins/games
        /// format.
        /// </summary>
        private void ClearStatistics()
        {
            _playerStatisticsItems["games"].Value = "?/?";
            _playerStatisticsItems["highestRoundWordCount"].Value = "?";
            _playerStatisticsItems["highestGameWordCount"].Value = "?";
            _playerStatisticsItems["highestRoundScore"].Value = "?";
            _playerStatisticsItems["highestGameScore"].Value = "?";
            _playerStatisticsItems["numSeedwordsFound"].Value = "?";
            _playerStatisticsItems["numWordsLookedUpInTFD"].Value = "?";
        }

        /// <summary>
        /// These properties raise PropertyChanged only when the value actually changes, so repeated
        /// SetPlayer calls with the same data cause no extra view updates.
        /// </summary>
        public bool CompletedGamesVisible
        {
            get => _completedGamesVisible;
            set
            {
                if (_completedGamesVisible == value)
                    return;
                _completedGamesVisible = value;
                OnPropertyChanged(nameof(CompletedGamesVisible));
            }
        }

        public bool HasInvitation
        {
            get => _hasInvitation;
            set
            {
                if (_hasInvitation == value)
                    return;
                _hasInvitation = value;
                OnPropertyChanged(nameof(HasInvitation));
            }
        }

        public bool CommonOpponentButton
        {
            get => _commonOpponentButton;
            set
            {
                if (_commonOpponentButton == value)
                    return;
                _commonOpponentButton = value;
                OnPropertyChanged(nameof(CommonOpponentButton));
            }
        }

        public bool FriendRankVisible
        {
            get => _friendRankVisible;
            set
            {
                if (_friendRankVisible == value)
                    return;
                _friendRankVisible = value;
                OnPropertyChanged(nameof(FriendRankVisible));
            }
        }

        public Drawable FriendRankIcon
        {
            get => _friendRankIcon;
            set
            {
                if (_friendRankIcon == value)
                    return;
                _friendRankIcon = value;
                OnPropertyChanged(nameof(FriendRankIcon));
            }
        }

        public Drawable BadgeIcon
        {
            get => _badgeIcon;
            set
            {
                if (_badgeIcon == value)
                    return;
                _badgeIcon = value;
                OnPropertyChanged(nameof(BadgeIcon));
            }
        }

        public string FriendRankText
        {
            get => _friendRankText;
            set
            {
                if (_friendRankText == value)
                    return;
                _friendRankText = value;
                OnPropertyChanged(nameof(FriendRankText));
            }
        }

        private IList<PlayerStatisticsItemViewModel> _playerStatisticsItemsList;

        public IList<PlayerStatisticsItemViewModel> PlayerStatisticsItems
            => _playerStatisticsItemsList;

        /// <summary>
        /// Created in Initialize; SetPlayer sets their visibility and titles, and the view binds to
        /// them.
        /// </summary>
        public ActionButtonViewModel AcceptButton { get; set; }
        public ActionButtonViewModel DeclineButton { get; set; }
        public ActionButtonViewModel MyProfileButton { get; set; }
        public ActionButtonViewModel PlayButton { get; set; }
        public ActionButtonViewModel FriendButton { get; set; }
        public ActionButtonViewModel BlackListButton { get; set; }
        public ActionButtonViewModel BuyButton { get; set; }

        public string CurrentRatingText
        {
            get { return _currentRatingText; }
            set
            {
                // value.Equals throws on null, so these texts must never be set to null.
                if (value.Equals(_currentRatingText)) return;
                _currentRatingText = value;
                OnPropertyChanged(nameof(CurrentRatingText));
            }
        }

        public string CurrentRatingValue
        {
            get { return _currentRatingValue; }
            set
            {
                if (value.Equals(_currentRatingValue)) return;
                _currentRatingValue = value;
                OnPropertyChanged(nameof(CurrentRatingValue));
            }
        }

        public string BestRatingText
        {
            get { return _bestRatingText; }
            set
            {
                if (value.Equals(_bestRatingText)) return;
                _bestRatingText = value;
                OnPropertyChanged(nameof(BestRatingText));
            }
        }

        public string BestRatingValue
        {
            get { return _bestRatingValue; }
            set
            {
                if (value.Equals(_bestRatingValue)) return;
                _bestRatingValue = value;
                OnPropertyChanged(nameof(BestRatingValue));
            }
        }

        public string PointsText
        {
            get { return _pointsText; }
            set
            {
                if (value.Equals(_pointsText)) return;
                _pointsText = value;
                OnPropertyChanged(nameof(PointsText));
            }
        }

        public string PointsValue
        {
            get { return _pointsValue; }
            set
            {
                if (value.Equals(_pointsValue)) return;
                _pointsValue = value;
                OnPropertyChanged(nameof(PointsValue));
            }
        }

        public string RankText
        {
            get { return _rankText; }
            set
            {
                if (value.Equals(_rankText)) return;
                _rankText = value;
                OnPropertyChanged(nameof(RankText));
            }
        }

        public string RankValue
        {
            get { return _rankValue; }
            set
            {
                if (value.Equals(_rankValue)) return;
                _rankValue = value;
                OnPropertyChanged(nameof(RankValue));
            }
        }

        public PlayerInfo PlayerInfo
        {
            get => _playerInfo;
            set
            {
                // The old player's change handler is removed before switching so updates to it no
                // longer redraw this screen.
                if (value == _playerInfo)
                    return;
                if (_playerInfo != null)
                    _playerInfo.ObjectChanged -= PlayerInfo_ObjectChanged;
                _statisticsLoaded = false;
                _playerInfo = value;
                RatingChanges = null;
                if (_playerInfo != null)
                    _playerInfo.ObjectChanged += PlayerInfo_ObjectChanged;
                SetPlayer();
                // The property change is raised after SetPlayer, so the bound fields are already
                // updated when the view reacts to it.
                OnPropertyChanged(nameof(PlayerInfo));
            }
        }

        public RatingChanges RatingChanges { get; private set; }

        /// <summary>
        /// The flag is shown only when the player data allows the language; a null player passes a
        /// null language.
        /// </summary>
        public string Flag => AppEnvironment.PlayerData.ShowLang(_playerInfo?.PreferredGameLang) ? GardariaResources.Images.Flag(_playerInfo?.PreferredGameLang) : null;

        public override void ViewUnloaded()
        {
            base.ViewUnloaded();
            // Clearing the player detaches the change handler when the view goes away.
            PlayerInfo = null;
        }
    }
}
