/*
 * Shows the results of one game round: each side's rating, found-word count and score, and a
 * merged, sorted list of words marking who found each and which hints they used. While the view is
 * shown, it listens to the game flow's property changes, so that selecting a round or game
 * rebuilds the screen through SetCurrentRound; when the view disappears it stops listening and
 * clears the round. A pro-only all-answers toggle replaces the opponent side with a synthetic
 * player whose words are fetched from the server for the round's language and seed. A version
 * counter drops the results of any rebuild that was superseded while it awaited that fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Gardaria.Common;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Core.Messages;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub;
using Gardaria.WordHub.Annotations;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Screens
{
    public class RoundInfoViewModel : BaseNavigatingViewModel
    {
        /// <summary>
        /// Holds the four display strings for one side of the scoreboard; each setter raises
        /// PropertyChanged only when the value differs. All values start as "?" placeholders, and
        /// Total starts as "/?". The Labels instance reuses this type to carry column captions.
        /// </summary>
        public class Statistics : INotifyPropertyChanged
        {
            public Statistics()
            {
                Rating = "?";
                Result = "?";
                Points = "?";
                Total = "/?";

            }
            private string _rating;
            public string Rating
            {
                get { return _rating; }
                set
                {
                    if (value == _rating) return;
                    _rating = value;
                    OnPropertyChanged();
                }
            }
            private string _result;
            public string Result
            {
                get { return _result; }
                set
                {
                    if (value == _result) return;
                    _result = value;
                    OnPropertyChanged();
                }
            }
            private string _total;
            public string Total
            {
                get { return _total; }
                set
                {
                    if (value == _total) return;
                    _total = value;
                    OnPropertyChanged();
                }
            }
            private string _points;
            public string Points
            {
                get { return _points; }
                set
                {
                    if (value == _points) return;
                    _points = value;
                    OnPropertyChanged();
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private readonly WordHubGameFlow _gameFlow;
        private GameRoundItemViewModel _currentRound;
        private string _opponentsText;
        private PlayerViewModel _opponentPlayer;
        private PlayerViewModel _allAnswersPlayer;
        private PlayerViewModel _myPlayer;
        private bool _allAnswersVisible;
        private bool _isShareButtonsVisible;
        private bool _isOpponentAnswersVisible;
        private bool _hintsLabelVisible;
        private GameViewModel _currentGame;
        /// <summary>
        /// Incremented on each SetCurrentRound call; an awaiting call that finds a different value
        /// after its fetch stops, so only the newest rebuild writes to the screen.
        /// </summary>
        private int _setRoundVersion;

        /// <summary>
        /// Current and opponent players are shared instances resolved by name, while the
        /// all-answers player is local, with an empty PlayerInfo and the all-answers avatar. Labels
        /// clears three captions but keeps Total at "/?" until a round is set.
        /// </summary>
        public RoundInfoViewModel(WordHubGameFlow gameFlow)
        {
            MyPlayer = TinyIoCContainer.Current.Resolve<PlayerViewModel>("CurrentPlayer");
            _opponentPlayer = TinyIoCContainer.Current.Resolve<PlayerViewModel>("OpponentPlayer");
            _allAnswersPlayer = new PlayerViewModel(gameFlow) { PlayerInfo = new PlayerInfo() };
            _allAnswersPlayer.AvatarUrl = GardariaResources.Images.AllAnswers;
            MyStatistics = new Statistics();
            OppStatistics = new Statistics();
            Labels = new Statistics { Points = "", Rating = "", Result = "" };
            _gameFlow = gameFlow;
            FoundWords = new ObservableCollection<FoundWordViewModel>();
            ShowAnswersText = GardariaResources.Current.GetString("round_all_answers");
            HideAnswersText = GardariaResources.Current.GetString("round_hide_answers");
            LookUpHint = GardariaResources.Current.GetString("round_lookup_description");
            IsAllAnswersVisible = false;
            IsOpponentAnswersVisible = true;
        }

        /// <summary>
        /// A new selected round goes through the CurrentRound setter, which rebuilds only if the
        /// round differs; a new selected game always rebuilds, because the opponent is read from
        /// the selected game.
        /// </summary>
        void GameFlow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedRound")
            {
                CurrentRound = _gameFlow.SelectedRound;
            }
            if (e.PropertyName == "SelectedGame")
            {
                SetCurrentRound();
            }
        }
        public GameRoundItemViewModel CurrentRound
        {
            get { return _currentRound; }
            set
            {
                // Any change of round leaves all-answers mode before rebuilding, so each new round
                // opens in opponent view.
                if (Equals(value, _currentRound)) return;
                _currentRound = value;
                IsAllAnswersVisible = false;
                SetCurrentRound();
                OnPropertyChanged();
            }
        }

        private void GameChangedMessageReceived(GameChangedMessage obj)
        {
        }

        /// <summary>
        /// Async void, so callers do not wait; captions and statistics are set synchronously, and
        /// the word list may be filled only after the answers fetch.
        /// </summary>
        private async void SetCurrentRound()
        {
            // Incremented before the null check, so setting the round to null also invalidates a
            // fetch still in flight.
            var version = ++_setRoundVersion;
            if (_currentRound == null)
            {
                return;
            }
            IsShareButtonsVisible = true;
            // Each caption starts with " - " for the own column; when the opponent column is
            // shown, a second " - " is appended, giving for example " - Rating - ".
            var ratingText = " - " + GardariaResources.Current.GetString("round_rating");
            var resultText = " - " + GardariaResources.Current.GetString("round_foundwords");
            var pointsText = " - " + GardariaResources.Current.GetString("round_points");
            var total = _currentRound.TotalWords;
            // The opponent is read again unless all-answers mode is on. In all-answers
            // mode OpponentPlayer is the synthetic player, and its info must stay as it is.
            if(!_allAnswersVisible)
                _opponentPlayer.PlayerInfo = _gameFlow.SelectedGame?.Opponent;
            // Opponent statistics are written only when an opponent exists outside all-answers
            // mode; otherwise OppStatistics keep their previous values and the opponent answers
            // column is hidden.
            if (OpponentPlayer.PlayerInfo != null && !_allAnswersVisible)
            {
                SetRoundStatistics(OppStatistics, _currentRound.OppRoundResult,
                    OpponentPlayer.PlayerInfo.Rating);
                ratingText += " - ";
                resultText += " - ";
                pointsText += " - ";
                IsOpponentAnswersVisible = true;
            }
            else
            {
                IsOpponentAnswersVisible = false;
            }
            // The own rating shows "?" when the current player has no PlayerInfo.
            SetRoundStatistics(MyStatistics, _currentRound.MyRoundResult, MyPlayer.PlayerInfo?.Rating);
            Labels.Rating = ratingText;
            Labels.Result = resultText;
            Labels.Points = pointsText;
            // A round with 25 words gives "/25", shown after the found-word count.
            Labels.Total = "/" + total;
            // Cleared before the await, so the list stays empty while all answers are loading.
            FoundWords.Clear();

            IEnumerable<string> oppWords = null;
            List<int[]> oppHints = null;
            List<int[]> myHints = null;
            if (_allAnswersVisible)
            {
                var seed = _currentRound.Seed;
                oppWords = await TinyIoCContainer.Current.Resolve<Games.WordHub.Connect.Connect.WordHubGaming>().GetAnswers(_currentRound.Lang, seed);
                // A newer call started during the await; stopping here keeps this pass from
                // overwriting the newer state.
                if (version != _setRoundVersion)
                    return;
                // When the answers fail to load, the code reports an error, turns all-answers off
                // and runs again in opponent mode. The rest of this pass is skipped.
                if (oppWords == null)
                {
                    TinyIoCContainer.Messenger.PublishAsync(new ErrorMessage(this));
                    IsAllAnswersVisible = false;
                    SetCurrentRound();
                    return;
                }
            }
            else
            {
                // In opponent mode the words and hints come from the opponent's result, and both
                // stay null if the opponent has no result.
                oppWords = _currentRound.OppRoundResult?.FoundWords;
                oppHints = _currentRound.OppRoundResult?.HintUse;
            }
            // Without an own result the word list stays empty, even when opponent words exist.
            if (_currentRound.MyRoundResult != null)
            {
                myHints = _currentRound.MyRoundResult.HintUse;
                foreach (var foundWordViewModel in GenerateWords(_currentRound.MyRoundResult.FoundWords ?? Enumerable.Empty<string>(), oppWords, myHints, oppHints))
                    FoundWords.Add(foundWordViewModel);
            }
            // The hints caption shows when either side used at least one hint; in all-answers mode
            // oppHints stays null, so only own hints count.
            HintsLabelVisible = (myHints?.Count ?? 0) > 0 || (oppHints?.Count ?? 0) > 0;
            // IsGameOver is a plain auto property with no notification of its own; the
            // OnObjectChanged call that follows reports the finished rebuild.
            IsGameOver = (OpponentPlayer.PlayerInfo == null);
            OnObjectChanged("SetCurrentRound");
        }
        public bool HintsLabelVisible
        {
            get { return _hintsLabelVisible; }
            set
            {
                if (_hintsLabelVisible == value) return;
                _hintsLabelVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Merges both word lists under upper-cased keys in a SortedDictionary, so the result is
        /// ordered by the default string comparer and each word appears once. The counter is the
        /// word's position in its source list, duplicates included, because hint records refer to
        /// that position; a repeated word takes the hints of its last occurrence. Example: mine
        /// ["cat","Dog"], opponent's ["dog","eel"] give CAT (Found), DOG (Found, OppFound) and EEL
        /// (OppFound). Own-only entries get OppPlayed true whenever an opponent list exists, even
        /// an empty one.
        /// </summary>
        private static IEnumerable<FoundWordViewModel> GenerateWords(IEnumerable<string> myWords, IEnumerable<string> oppWords, List<int[]> myHintUse = null, List<int[]> oppHintUse = null)
        {
            var wordsDictionary = new SortedDictionary<string, FoundWordViewModel>();
            var num = 0;
            foreach (var myWordOriginal in myWords)
            {
                var foundWord = myWordOriginal.ToUpper();
                if (!wordsDictionary.ContainsKey(foundWord))
                    wordsDictionary[foundWord] = new FoundWordViewModel(foundWord, WordHubGameRoundViewModel.Score)
                    {
                        OppPlayed = (oppWords != null)
                    };
                wordsDictionary[foundWord].Found = true;
                wordsDictionary[foundWord].MyHints = GetHints(num, myHintUse);
                num++;
            }
            num = 0;
            if (oppWords != null)
            {
                foreach (var oppWordOriginal in oppWords)
                {
                    var foundWord = oppWordOriginal.ToUpper();
                    if (!wordsDictionary.ContainsKey(foundWord))
                        wordsDictionary[foundWord] = new FoundWordViewModel(foundWord, WordHubGameRoundViewModel.Score) { OppPlayed = true };
                    wordsDictionary[foundWord].OppFound = true;
                    wordsDictionary[foundWord].OppHints = GetHints(num, oppHintUse);
                    num++;
                }
            }
            return wordsDictionary.Select(foundWordViewModel => foundWordViewModel.Value);
        }

        /// <summary>
        /// Each hint entry pairs a word index at [0] with a value at [1], and the values for one
        /// index are collected in list order: [[0,2],[1,1],[0,3]] for index 0 gives [2,3]. Returns
        /// null rather than an empty list when hintUse is null.
        /// </summary>
        private static List<int> GetHints(int index, List<int[]> hintUse)
        {
            if (hintUse == null)
                return null;
            var hints = new List<int>();
            foreach (var hint in hintUse)
            {
                if (hint[0] == index)
                    hints.Add(hint[1]);
            }
            return hints;
        }

        /// <summary>
        /// A missing rating shows "?"; a missing result shows "?" for both count and points; a
        /// result whose word list is null shows a count of "0".
        /// </summary>
        private static void SetRoundStatistics(Statistics statistics, RoundResult result, int? rating)
        {
            if (!rating.HasValue)
                statistics.Rating = "?";
            else
            {
                statistics.Rating = rating.ToString();
            }
            if (result != null)
            {
                statistics.Result = (result.FoundWords?.Count.ToString() ?? "0");
                statistics.Points = (result.Score.ToString());
            }
            else
            {
                statistics.Result = "?";
                statistics.Points = "?";
            }
        }

        /// <summary>
        /// Does nothing without a round; otherwise it passes the own result, which may be null.
        /// </summary>
        public void OnShare(Connect.SocialNetworks socialNetwork)
        {
            if (CurrentRound != null)
            {
                MessengerSharingHelper.ShareRoundResult(TinyIoCContainer.Messenger, this, socialNetwork, CurrentRound.MyRoundResult);
            }
        }

        /// <summary>
        /// Non-pro users get a yes/no prompt, where a null answer counts as no; a yes publishes a
        /// purchase request for the pro SKU and leaves the toggle unchanged. Pro users flip the
        /// mode and rebuild, because the setter itself does not rebuild.
        /// </summary>
        public void OnShowAnswersClicked()
        {
            if (!_gameFlow.IsPro)
            {
                _gameFlow.AskYesNo(GardariaResources.Current.GetString("purchases_pro"), GardariaResources.Current.GetString("purchases_pro_title"),
                    result =>
                    {
                        if (result ?? false)
                        {
                            TinyIoCContainer.Messenger.PublishAsync(new PurchaseRequestMessage(this,
                                    GardariaResources.Current.GetString("sku_pro_version")));
                        }
                    });
                return;
            }
            IsAllAnswersVisible = !IsAllAnswersVisible;
            SetCurrentRound();
        }

        public Statistics MyStatistics { get; private set; }
        public Statistics OppStatistics { get; private set; }
        public Statistics Labels { get; private set; }

        public string OpponentsText
        {
            get { return _opponentsText; }
            private set
            {
                if (value == _opponentsText) return;
                _opponentsText = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Depends on the all-answers flag, so the IsAllAnswersVisible setter also raises a change
        /// for this property.
        /// </summary>
        public PlayerViewModel OpponentPlayer
        {
            get
            {
                return (!_allAnswersVisible) ? _opponentPlayer : _allAnswersPlayer;
            }
        }

        public PlayerViewModel MyPlayer
        {
            get { return _myPlayer; }
            private set
            {
                if (ReferenceEquals(_myPlayer, value)) return;
                _myPlayer = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keeps IsOpponentAnswersVisible as the inverse of this flag and notifies OpponentPlayer;
        /// callers must run SetCurrentRound afterwards to reload the words.
        /// </summary>
        public bool IsAllAnswersVisible
        {
            get { return _allAnswersVisible; }
            set
            {
                if (value.Equals(_allAnswersVisible)) return;
                _allAnswersVisible = value;
                IsOpponentAnswersVisible = !_allAnswersVisible;
                OnPropertyChanged();
                OnPropertyChanged(nameof(OpponentPlayer));
            }
        }

        public bool IsShareButtonsVisible
        {
            get { return _isShareButtonsVisible; }
            set
            {
                if (value.Equals(_isShareButtonsVisible)) return;
                _isShareButtonsVisible = value;
                OnPropertyChanged();
            }
        }

        public bool IsOpponentAnswersVisible
        {
            get { return _isOpponentAnswersVisible; }
            private set
            {
                if (value.Equals(_isOpponentAnswersVisible)) return;
                _isOpponentAnswersVisible = value;
                OnPropertyChanged();
            }
        }

        public string ShowAnswersText { get; private set; }
        public string HideAnswersText { get; private set; }
        public string LookUpHint { get; private set; }

        public ObservableCollection<FoundWordViewModel> FoundWords { get; }

        public bool IsGameOver { get; set; }

        /// <summary>
        /// Looks the word up in the language of the current round, and ignores the call when there
        /// is no word or no round.
        /// </summary>
        public void OnWordSelected(FoundWordViewModel foundWord)
        {
            if (foundWord == null || _currentRound == null) return;
            _gameFlow?.WordLookup(foundWord.FoundWord, _currentRound.Lang);
        }

        /// <summary>
        /// The handler is attached before the round is assigned, and GameChangedMessage is
        /// subscribed only for the game of the current round.
        /// </summary>
        public override void ViewWillAppear()
        {
            _gameFlow.PropertyChanged += GameFlow_PropertyChanged;
            CurrentRound = _gameFlow.SelectedRound;
            Subscribe<GameChangedMessage>(GameChangedMessageReceived,
                (msg => CurrentRound?.GameId == msg.GameId));
        }

        /// <summary>
        /// Setting the round to null also bumps the version counter, so the result of any pending
        /// answers fetch is discarded.
        /// </summary>
        public override void ViewDidDisappear()
        {
            _gameFlow.PropertyChanged -= GameFlow_PropertyChanged;
            CurrentRound = null;
        }

        /// <summary>
        /// Clears the selection in the game flow, so the next time the view appears it starts from
        /// whatever round is then selected.
        /// </summary>
        public override void ViewUnloaded()
        {
            _gameFlow.SelectedRound = null;
        }
    }
}
