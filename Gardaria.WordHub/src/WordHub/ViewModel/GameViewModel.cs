/*
 * Wraps one game record as a bindable list row. A GameInfo arrives through SetGameInfo, through
 * Update after a fetch by the current Id, or through the manager's GameUpdated event when the Ids
 * match. The GameInfo setter carries over rounds already loaded for the same game, and
 * Game_ObjectChanged then copies opponent, visibility, button and icon state into notifying
 * properties before raising ObjectChanged. Each notifying setter raises PropertyChanged only on a
 * real change and marks _objectChanged. Clicks go to the WordHubGameFlow resolved from the TinyIoC
 * container at the moment of the click.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Gardaria.Connect;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Core.Events;
using static Gardaria.Core.Infrastructure;
using Gardaria.Commons.Utilities;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Annotations;
using Gardaria.WordHub.Common;
using TinyIoC;
using Gardaria.Common.Responses;

namespace Gardaria.WordHub.ViewModel
{
    public class GameViewModel : IButton, INotifyPropertyChanged, INotifyObjectChanged
    {
        private readonly GameManager _gameManager;
        private GameInfo _gameInfo;
        private string _title;
        private string _duration;
        private string _avatarUrl;
        private string _durationText;
        private bool _isVisible;
        private bool _isActionButtonVisible;
        private Sections _section;
        /// <summary>
        /// Cleared at the start of Game_ObjectChanged and set again by every OnPropertyChanged
        /// call, so it records whether anything was notified during that pass.
        /// </summary>
        private bool _objectChanged;
        private bool _isExpandable;
        /// <summary>
        /// Reset to false when the previously held record had no rounds, and set to true in
        /// Game_ObjectChanged once the current record carries rounds.
        /// </summary>
        private bool _roundsLoaded;
        private bool _showIcon;
        private string _icon;
        /// <summary>
        /// A null manager is accepted, and then no GameUpdated subscription is made. The action
        /// button starts as a Play button with the localized "games_play" title and calls
        /// OnActionClick.
        /// </summary>
        public GameViewModel(GameManager gameManager)
        {
            _gameManager = gameManager;
            if(_gameManager != null)
                _gameManager.GameUpdated += GameManager_GameUpdated;

            ActionButton = new ActionButtonViewModel();
            ActionButton.Title = GardariaResources.Current.GetString("games_play");
            ActionButton.ButtonType = ActionButtonViewModel.ActionButtonType.Play;
            ActionButton.ClickCommand = OnActionClick;
        }
        
        /// <summary>
        /// Always null, because game rows show an avatar through AvatarUrl instead of a drawable.
        /// </summary>
        public Drawable Image
        {
            get { return null; }
        }

        public string BadgeIcon { get; private set; }
    
        public bool IsExpandable
        {
            get { return _isExpandable; }
            private set
            {
                if (_isExpandable == value)
                    return;
                _isExpandable = value;
                OnPropertyChanged();
            }
        }

        public int? Number
        {
            get;
            private set;
        }

        public ActionButtonViewModel ActionButton { get; private set; }

        /// <summary>
        /// Applies only updates for the game this row currently shows, and routes them through the
        /// GameInfo setter so that rounds are merged and notifications are raised.
        /// </summary>
        void GameManager_GameUpdated(object sender, UpdateGameEventArgs e)
        {
            if (e.GameInfo != null && e.GameInfo.Id == Id)
                GameInfo = e.GameInfo;
        }

        /// <summary>
        /// Runs when the action button is clicked and starts online play for this row.
        /// </summary>
        public void OnActionClick()
        {
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().PlayOnline(this);
        }

        public void OnClick()
        {
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ShowGameInfo(this);
        }

        public void SetGameInfo(GameInfo gameInfo)
        {
            GameInfo = gameInfo;
        }

        /// <summary>
        /// Skips assignments that compare equal under != and otherwise stores the record, notifies,
        /// and rebuilds the derived state.
        /// </summary>
        public GameInfo GameInfo
        {
            get { return _gameInfo; }
            private set
            {
                if (_gameInfo != value)
                {
                    // When a newer record for the same game Id arrives without rounds, it takes
                    // over the rounds already held, so a summary refresh keeps the round detail.
                    // This writes into the incoming object.
                    if (_gameInfo != null && value != null && _gameInfo.Id == value.Id && _gameInfo.Rounds != null && value.Rounds == null)
                    {
                        value.Rounds = _gameInfo.Rounds;
                    }
                    // Example: if the old record had no rounds, the flag drops to false. If the
                    // old record had rounds, the flag keeps its value.
                    if (_gameInfo == null || _gameInfo.Rounds == null)
                        _roundsLoaded = false;
                    _gameInfo = value;
                    OnPropertyChanged();
                    // Passes the new record as the sender, so assigning null takes the hidden, Id
                    // 0 path.
                    Game_ObjectChanged(_gameInfo, EventArgs.Empty);
                }
            }
        }

        public GameRoundInfo[] Rounds
        {
            get { return _gameInfo?.Rounds; }
        }
        /// <summary>
        /// A null or non-GameInfo sender hides the row and resets Id to 0, returning before any
        /// ObjectChanged is raised.
        /// </summary>
        private void Game_ObjectChanged(object sender, EventArgs e)
        {
            _objectChanged = false;

            var info = sender as GameInfo;
            if (info == null)
            {
                IsVisible = false;
                Id = 0;
                return;
            }

            IsVisible = true;
            Id = info.Id;
            // Produces "g" followed by the game Id, so a game with Id 42 gets the Uid "g42".
            Uid = MenuButtonViewModel.GetUid(GameInfo);
            Lang = info.Lang;

            // Without an opponent, only Title changes, and AvatarUrl and Opponent keep whatever
            // they held before.
            if (info.Opponent != null)
            {
                AvatarUrl = info.Opponent.AvatarUrl;
                Title = info.Opponent.Name;
                Opponent = info.Opponent;
            }
            else Title = GardariaResources.Current.GetString("newGame_Random");

            // The button is shown for a game with no opponent, or for an unfinished game where it
            // is the player's turn. For example, a completed game hides it.
            ActionButton.IsVisible = info.Opponent == null || (!info.IsCompleted && info.NextRoundAvailable);

            // A row expands when the game is finished or is waiting on the opponent.
            IsExpandable = info.IsCompleted || !info.NextRoundAvailable;
            // Rank 0 and network 0 are used when there is no opponent.
            Icon = ResourceHelper.GetIconByFriendRank(info.Opponent?.FriendRank ?? 0);
            BadgeIcon = ResourceHelper.GetSocialBadge(info.Opponent?.SocialNetwork ?? 0);


            if (_gameInfo?.Rounds != null)
            {
                _roundsLoaded = true;
                _objectChanged = true;
            }

            // Description is computed rather than stored, so its change has to be announced
            // explicitly. This call also sets _objectChanged, so the check below passes for every
            // non-null record.
            OnPropertyChanged("Description");
            if (_objectChanged)
                OnObjectChanged();
        }

        public string Lang { get; private set; }

        #region MvxNotify

        public string Title
        {
            get { return _title; }
            set
            {
                if (value == _title)
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads _gameInfo without a null check, so it needs a record to be set first. With an
        /// opponent it also writes AvatarUrl, Title and Opponent, which can raise their
        /// notifications, and builds the status text for the signed-in player.
        /// </summary>
        public string Description
        {
            get
            {
                if (_gameInfo.Opponent != null)
                {
                    AvatarUrl = _gameInfo.Opponent.AvatarUrl;
                    Title = _gameInfo.Opponent.Name;
                    Opponent = _gameInfo.Opponent;
                    var text = GetGameStatusText(_gameInfo, Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo.Id);
                    // A flag image is prepended only when the game language is set and differs
                    // from the player's preferred game language.
                    if (!string.IsNullOrWhiteSpace(Lang) && Lang != AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang)
                        text = GardariaResources.Current.GetImg(GardariaResources.Images.Flag(_gameInfo.Lang)) + text;
                    return text;
                }

                return GardariaResources.Current.GetString("newGame_Random_description");
            }
        }

        public string AvatarUrl
        {
            get { return _avatarUrl; }
            set
            {
                if (value == _avatarUrl) return;
                _avatarUrl = value;
                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value.Equals(_isVisible)) return;
                _isVisible = value;
                OnPropertyChanged();
            }
        }

        #endregion


        public PlayerInfo Opponent { get; private set; }

        public string Icon
        {
            get { return _icon; }
            private set
            {
                if (value == _icon)
                    return;
                _icon = value;
                OnPropertyChanged();
            }
        }

        public bool ShowIcon
        {
            get { return _showIcon; }
            set
            {
                if (value == _showIcon)
                    return;
                _showIcon = value;
                OnPropertyChanged();
            }
        }

        public int Id { get; private set; }

        /// <summary>
        /// The Unix timestamp of the last activity, truncated to int, so more recently active games
        /// get larger values. It is 0 when no record is set.
        /// </summary>
        public int Order
        {
            get { return GameInfo != null ? (int)GameInfo.LastDateTime.GetUnixTimestamp() : 0; }
        }

        /// <summary>
        /// Builds a localized status line from GameStatus and WinnerId, where WinnerId 0 means a
        /// draw. Statuses other than Ok, GivenUp and Stopped leave the text empty before the
        /// completion suffix is added.
        /// </summary>
        public static string GetGameStatusText(GameInfo gameInfo, int currentPlayerId)
        {
            string text = "";

            // Exceptions from the resource lookups are swallowed, leaving the text built so far.
            // The completion suffix below runs outside this block.
            try
            {
                if (gameInfo.GameStatus == GameStatus.Ok)
                {
                    if (gameInfo.IsCompleted)
                    {
                        if (gameInfo.WinnerId == currentPlayerId)
                            text = GardariaResources.Current.GetString("game_you_won");
                        else if (gameInfo.WinnerId == 0)
                            text = GardariaResources.Current.GetString("game_draw");
                        else text = GardariaResources.Current.GetString("game_you_lost");
                    }
                    else
                    {
                        // While the game is running, the round number is passed as the format
                        // argument, and the key depends on whose turn it is.
                        var roundTextKey = gameInfo.NextRoundAvailable ? "game_round" : "game_round_opponent_turn";
                        text = GardariaResources.Current.GetString(roundTextKey, gameInfo.RoundNumber);
                    }
                }
                else if (gameInfo.GameStatus == GameStatus.GivenUp)
                {
                    // In a given-up game, the winner is whoever did not give up. So if the current
                    // player won, it was the opponent who gave up.
                    text = gameInfo.WinnerId == currentPlayerId
                        ? GardariaResources.Current.GetString("game_opponent_gave_up")
                        : GardariaResources.Current.GetString("game_you_gave_up");
                }
                else if (gameInfo.GameStatus == GameStatus.Stopped)
                {
                    // Example: a stopped game with WinnerId 0 gives the expired text, then ". ",
                    // then the draw text.
                    text = GardariaResources.Current.GetString("game_expired");
                    if (gameInfo.WinnerId == currentPlayerId)
                        text += ". " + GardariaResources.Current.GetString("game_you_won");
                    else if (gameInfo.WinnerId == 0)
                        text += ". " + GardariaResources.Current.GetString("game_draw");
                    else text += ". " + GardariaResources.Current.GetString("game_you_lost");
                }
            }
            catch
            {

            }
            // Completed games get a space and the time elapsed since LastDateTime appended.
            if (gameInfo.IsCompleted)
            {
                text += " " + gameInfo.LastDateTime.GetDurationText();
            }
            return text;
        }
    

        public Sections Section
        {
            get { return _section; }
            set
            {
                if (_section == value)
                    return;
                _section = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Fetches the record again by the current Id. A null result leaves the state unchanged and
        /// returns false.
        /// </summary>
        public async Task<bool> Update()
        {
            var gameInfo = await _gameManager.GetGame(Id);
            if (gameInfo != null)
            {
                GameInfo = gameInfo;
                return true;
            }
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Marked before the handlers run, so any notification during Game_ObjectChanged counts
            // as a change.
            _objectChanged = true;
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler being invoked.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler ObjectChanged;

        /// <summary>
        /// Raised at the end of Game_ObjectChanged so that list containers can refresh the whole
        /// row.
        /// </summary>
        protected virtual void OnObjectChanged()
        {
            var handler = ObjectChanged;
            if (handler != null) handler(this, new EventArgs());
        }

        public string Uid { get; private set; }
    }
}
