/*
 * Shows one online game: the two players, three round rows, the running scores, a total caption
 * and which of the give-up, play, rematch and share buttons appear. The view model follows the
 * flow's selected game through the flow's PropertyChanged event. It also follows the current
 * game's ObjectChanged event, moving that subscription whenever the game is replaced. Each such
 * change runs a single rebuild that recomputes every bound value and then raises OnObjectChanged.
 * The button actions call back into the flow or the game manager, guarded by the flags the rebuild
 * sets.
 */
#region Using Directives

using System;
using System.ComponentModel;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using Gardaria.Core.Messages;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;

#endregion

namespace Gardaria.Games.ViewModel.Screens
{
    public class GameInfoViewModel : BaseNavigatingViewModel
    {
        /// <summary>
        /// Fixes the number of round rows; the rows array is created once and reused for every game
        /// this screen shows.
        /// </summary>
        public const int ROUND_COUNT = 3;
        private readonly WordHubGameFlow _gameFlow;
        private readonly GameManager _gameManager;
        private GameViewModel _currentGame;
        private PlayerViewModel _opponentPlayer;
        private PlayerViewModel _myPlayer;
        private string _totalText;
        private bool _giveUpButtonVisible;
        private bool _playButtonVisible;
        private bool _shareButtonVisible;
        private bool _isInvited;
        private bool _rematchVisible;

        private string _oppScore;
        private string _myScore;
        private bool _isGameFinished;
        private bool _rematchEnabled;
        private bool _playButtonEnabled;

        /// <summary>
        /// The constructor subscribes to the flow before reading SelectedGame, so a later selection
        /// change is not missed. If the flow has no selected game yet, the setter sees no change
        /// and no rebuild runs here.
        /// </summary>
        public GameInfoViewModel(WordHubGameFlow gameFlow, GameManager gameManager)
        {
            _gameFlow = gameFlow;
            _gameManager = gameManager;

            // Both player view models are resolved by registered name from the container rather
            // than passed in.
            MyPlayer = TinyIoC.TinyIoCContainer.Current.Resolve<PlayerViewModel>("CurrentPlayer");
            OpponentPlayer = TinyIoC.TinyIoCContainer.Current.Resolve<PlayerViewModel>("OpponentPlayer");
            OpponentsText = GardariaResources.Current.GetString("game_opponents_text");

            var round = GardariaResources.Current.GetString("game_round");
            Rounds = new GameRoundItemViewModel[ROUND_COUNT];
            for (int i = 0; i < ROUND_COUNT; i++)
            {
                // The "game_round" format receives the 1-based round number, so index 0 is
                // labelled as round 1.
                Rounds[i] = new GameRoundItemViewModel(string.Format(round, i + 1));
            }

            _gameFlow.PropertyChanged += GameFlow_PropertyChanged;
            CurrentGame = _gameFlow.SelectedGame;
        }

        private void GameFlow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof yields "SelectedGame", so only that property's notifications replace the
            // current game.
            if (e.PropertyName == nameof(_gameFlow.SelectedGame))
            {
                CurrentGame = _gameFlow.SelectedGame;
            }
        }

        /// <summary>
        /// Adapts the game's ObjectChanged event to the parameterless rebuild.
        /// </summary>
        private void CurrentGame_ObjectChanged(object sender, EventArgs e)
        {
            CurrentGame_ObjectChanged();
        }

        public GameViewModel CurrentGame
        {
            get { return _currentGame; }
            // Unhooks the old game before hooking the new one, so only the current game's changes
            // trigger a rebuild. The rebuild runs even when the new value is null, which sends the
            // flow back.
            private set
            {
                if (_currentGame != value)
                {
                    if (_currentGame != null)
                        _currentGame.ObjectChanged -= CurrentGame_ObjectChanged;
                    _currentGame = value;
                    if (_currentGame != null)
                        _currentGame.ObjectChanged += CurrentGame_ObjectChanged;
                    CurrentGame_ObjectChanged();
                }
            }
        }

        /// <summary>
        /// Rebuilds all bound state from CurrentGame.GameInfo. Rounds, scores and buttons are
        /// written in this order, and OnObjectChanged is raised at the end.
        /// </summary>
        private void CurrentGame_ObjectChanged()
        {
            // A missing game or opponent leaves nothing to show, so the flow steps back and no
            // bound value is touched.
            if (CurrentGame?.Opponent == null)
            {
                _gameFlow.OnBackPressed();
                return;
            }

            // A missing GameInfo only publishes an error; the rebuild still runs with null info.
            // That clears every row, hides all buttons, shows "?" scores and the plain total
            // caption.
            if (CurrentGame.GameInfo == null)
            {
                TinyIoC.TinyIoCContainer.Messenger.PublishAsync(new ErrorMessage(this));
            }

            var gameInfo = CurrentGame.GameInfo;
            // hasRounds gates the finished state, give-up, play, share and numeric scores.
            var hasRounds = gameInfo?.Rounds != null;
            OpponentPlayer.PlayerInfo = CurrentGame.Opponent;

            // Set before the loop because every row copies it.
            IsGameFinished = hasRounds && gameInfo.IsCompleted;
            var myScore = 0;
            var oppScore = 0;

            for (var i = 0; i < Rounds.Length; i++)
            {
                Rounds[i].GameFinished = IsGameFinished;
                // Rows beyond the data's round list are reset to zero words and no seed, so values
                // from a previously shown game do not linger in the reused rows.
                if (gameInfo?.Data?.Rounds != null && gameInfo.Data.Rounds.Count > i)
                {
                    Rounds[i].TotalWords = gameInfo.Data.Rounds[i].AnswersCount;
                    Rounds[i].Seed = gameInfo.Data.Rounds[i].Seed;
                } else
                {
                    Rounds[i].TotalWords = 0;
                    Rounds[i].Seed = null;
                }

                GameRoundInfo roundInfo = null;
                if (gameInfo?.Rounds != null)
                    roundInfo = gameInfo.Rounds[i];

                // Scores add only for rounds with my result, and the opponent's score counts only
                // in those rounds. For example, round 1 at 10 against 8 and round 2 with only the
                // opponent's 12 give 10 against 8.
                if (roundInfo?.MyResult != null)
                {
                    myScore += gameInfo.Rounds[i].MyResult.Score;
                    if (gameInfo.Rounds[i]?.OpponentResult != null)
                    {
                        oppScore += gameInfo.Rounds[i].OpponentResult.Score;
                    }
                }
                // Rows with no round info receive null results, and the language is copied even
                // when null.
                Rounds[i].Update(roundInfo?.MyResult, roundInfo?.OpponentResult, IsGameFinished, gameInfo?.Id);
                Rounds[i].Lang = gameInfo?.Lang;
            }

            TotalText = GetTotalText(gameInfo, MyPlayer.PlayerInfo);

            // A finished game hides give-up and play and shows rematch. Rematch stays disabled
            // while the opponent is still invited.
            if (IsGameFinished)
            {
                GiveUpButtonVisible = false;
                PlayButtonVisible = false;
                RematchVisible = true;
                RematchEnabled = !gameInfo.Opponent.IsInvited;
            } else
            {
                GiveUpButtonVisible = hasRounds;
                // The chained assignment gives play the same visible and enabled value.
                PlayButtonVisible = PlayButtonEnabled = hasRounds && gameInfo.NextRoundAvailable;
                RematchVisible = false;
            }

            // Share needs a completed game with a nonzero winner id that differs from the
            // opponent's id.
            ShareButtonVisible = hasRounds && gameInfo.IsCompleted && gameInfo.WinnerId != 0 && gameInfo.WinnerId != CurrentGame.Opponent.Id;
            // IsGameFinished already requires hasRounds, so the scores read "?" exactly when there
            // are no rounds.
            MyScore = hasRounds || IsGameFinished ? myScore.ToString() : "?";
            OppScore = hasRounds || IsGameFinished ? oppScore.ToString() : "?";

            OnObjectChanged();
        }

        /// <summary>
        /// Returns the plain "game_total" caption unless the game is completed with GaveUp or
        /// Expired status. For GaveUp, the winner id is compared with the given player's id to
        /// choose which side gave up; both texts take the opponent's name.
        /// </summary>
        private static string GetTotalText(GameInfo gameInfo, PlayerInfo playerInfo)
        {
            if (gameInfo == null || !gameInfo.IsCompleted)
            {
                return GardariaResources.Current.GetString("game_total");
            }

            if (gameInfo.GameStatus == GameStatus.None)
            {
                return GardariaResources.Current.GetString("game_total");
            }

            if (gameInfo.GameStatus == GameStatus.GaveUp)
            {
                if (gameInfo.WinnerId == playerInfo.Id)
                    return GardariaResources.Current.GetString("game_opponent_gave_up_total", gameInfo.Opponent.Name);
                return GardariaResources.Current.GetString("game_you_gave_up_total", gameInfo.Opponent.Name);
            }

            if (gameInfo.GameStatus == GameStatus.Expired)
            {
                return GardariaResources.Current.GetString("game_expired_total");
            }
            return GardariaResources.Current.GetString("game_total");
        }

        #region Bindings

        /// <summary>
        /// Like the setters below, this one returns early on an equal value, so repeated rebuilds
        /// raise no redundant change notifications.
        /// </summary>
        public bool IsGameFinished
        {
            get { return _isGameFinished; }
            private set
            {
                if (value.Equals(_isGameFinished)) return;
                _isGameFinished = value;
                OnPropertyChanged();
            }
        }

        public string MyScore
        {
            get { return _myScore; }
            private set
            {
                if (value == _myScore) return;
                _myScore = value;
                OnPropertyChanged();
            }
        }

        public string OppScore
        {
            get { return _oppScore; }
            private set
            {
                if (value == _oppScore) return;
                _oppScore = value;
                OnPropertyChanged();
            }
        }

        public string TotalText
        {
            get { return _totalText; }
            private set
            {
                if (_totalText == value) return;
                _totalText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigned once in the constructor, so it raises no change notification.
        /// </summary>
        public string OpponentsText { get; private set; }

        public PlayerViewModel OpponentPlayer
        {
            get { return _opponentPlayer; }
            private set
            {
                if (_opponentPlayer == value) return;
                _opponentPlayer = value;
                OnPropertyChanged();
            }
        }

        public PlayerViewModel MyPlayer
        {
            get { return _myPlayer; }
            private set
            {
                if (_myPlayer == value) return;
                _myPlayer = value;
                OnPropertyChanged();
            }
        }

        public GameRoundItemViewModel[] Rounds { get; private set; }

        public bool GiveUpButtonVisible
        {
            get { return _giveUpButtonVisible; }
            private set
            {
                if (value.Equals(_giveUpButtonVisible)) return;
                _giveUpButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public bool PlayButtonVisible
        {
            get { return _playButtonVisible; }
            private set
            {
                if (value.Equals(_playButtonVisible)) return;
                _playButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public bool PlayButtonEnabled
        {
            get { return _playButtonEnabled; }
            private set
            {
                if (value.Equals(_playButtonEnabled)) return;
                _playButtonEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool ShareButtonVisible
        {
            get { return _shareButtonVisible; }
            private set
            {
                if (value.Equals(_shareButtonVisible)) return;
                _shareButtonVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsInvited
        {
            get { return _isInvited; }
            private set
            {
                if (value.Equals(_isInvited)) return;
                _isInvited = value;
                OnPropertyChanged();
            }
        }

        public bool RematchVisible
        {
            get { return _rematchVisible; }
            private set
            {
                if (value.Equals(_rematchVisible)) return;
                _rematchVisible = value;
                OnPropertyChanged();
            }
        }

        public bool RematchEnabled
        {
            get { return _rematchEnabled; }
            private set
            {
                if (value.Equals(_rematchEnabled)) return;
                _rematchEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Maps a button name to its action; names other than these three do nothing.
        /// </summary>
        private void OnGameButtonClicked(string button)
        {
            if (button == "Play")
            {
                OnPlay();
                return;
            }

            if (button == "GiveUp")
            {
                OnGiveUp();
                return;
            }

            if (button == "Rematch")
            {
                OnRematch();
            }
        }

        /// <summary>
        /// Passes the game's GameInfo as is, which may be null.
        /// </summary>
        public void OnShare(Connect.SocialNetworks socialNetwork)
        {
            if (CurrentGame != null)
                MessengerSharingHelper.ShareGameResult(TinyIoC.TinyIoCContainer.Messenger, this, socialNetwork, CurrentGame.GameInfo);
        }

        /// <summary>
        /// Checking PlayButtonEnabled keeps play from starting when the last rebuild found no next
        /// round.
        /// </summary>
        public void OnPlay()
        {
            if (CurrentGame != null && PlayButtonEnabled)
            {
                _gameFlow.PlayOnline(CurrentGame);
            }
        }

        /// <summary>
        /// After a successful invite, rematch is disabled so it cannot be sent twice. The next
        /// rebuild sets it again from the opponent's invited flag.
        /// </summary>
        public async void OnRematch()
        {
            if (CurrentGame != null && RematchEnabled)
            {
                var succeeded = await _gameFlow.OnInvitePlayer(OpponentPlayer.PlayerInfo);
                RematchEnabled = !succeeded;// in general, need to request game info to resolve it correctly, but will do it when user comes back
            }
        }

        /// <summary>
        /// Only an explicit true answer gives up. The call goes through
        /// Core.Infrastructure.GameManager, and CurrentGame.Id is read when the answer arrives.
        /// </summary>
        public void OnGiveUp()
        {
            if (CurrentGame != null)
                _gameFlow.AskYesNo(GardariaResources.Current.GetString("game_give_up"), null,
                    async result =>
                    {
                        if (result == true)
                        {
                            await Core.Infrastructure.GameManager.GiveUp(CurrentGame.Id);
                        }
                    });
        }

        /// <summary>
        /// The loading flag is raised around the game's Update. It is cleared whether or not a game
        /// was present, and an error message is published on failure.
        /// </summary>
        public override async void ViewWillAppear()
        {
            if (CurrentGame != null)
            {
                _gameFlow.ViewManager.IsLoading = true;
                var succeeded = await CurrentGame.Update();
                if (!succeeded)
                {
                    TinyIoC.TinyIoCContainer.Messenger.PublishAsync(new ErrorMessage(this));
                }
            }
            _gameFlow.ViewManager.IsLoading = false;
        }

        public override void ViewUnloaded()
        {
        }

        #endregion
    }
}
