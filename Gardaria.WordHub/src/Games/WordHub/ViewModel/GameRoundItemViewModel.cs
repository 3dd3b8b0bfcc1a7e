/*
 * Holds one round row of a game overview, from both players' round results. Update turns the two
 * results and the finished flag into score texts, word-count texts, bar ratios and a RoundState,
 * then raises ObjectChanged once. The constructor runs Update with no data, so a new row shows
 * placeholders. Clicking the row opens round details only when the local result exists.
 */
using System;
using Gardaria.Connect.Responses;
using Gardaria.WordHub;

namespace Gardaria.Games.WordHub.ViewModel
{
    public class GameRoundItemViewModel : INotifyObjectChanged
    {
        private bool _gameFinished;
        public GameRoundItemViewModel(string roundName)
        {
            RoundText = roundName;
            Update(null, null, false, null);
        }

        public RoundResult MyRoundResult { get; private set; }

        public RoundResult OppRoundResult { get; private set; }

        /// <summary>
        /// All displayed values are derived here in one pass, and ObjectChanged fires only after
        /// every one is set.
        /// </summary>
        internal void Update(RoundResult myResult, RoundResult opponentResult, bool isGameFinished, int? gameId)
        {
            _gameFinished = isGameFinished;
            OppRoundResult = opponentResult;
            MyRoundResult = myResult;
            GameId = gameId;

            if (OppRoundResult == null && MyRoundResult == null)
            {
                // Neither result yet: "?" while the game runs, "-" once it is finished.
                MyScoreText = OppScoreText = _gameFinished ? "-" : "?";
                MyWordsText = OppWordsText = null;
            }
            else
            {
                if (MyRoundResult != null)
                {
                    MyScoreText = MyRoundResult.Score.ToString();
                    if (MyRoundResult.FoundWords != null)
                        MyWordsText = MyRoundResult.FoundWords.Count + (MyRoundResult.FoundWords.Count == 1 ? " word" : " words");
                    else
                        MyWordsText = "0 words";
                    if (OppRoundResult == null)
                    {
                        OppScoreText = _gameFinished ? "-" : "waiting";
                        OppWordsText = null;
                    }
                }
                if (OppRoundResult != null)
                {
                    // If the game finished without a local result, the row shows "-" and then
                    // falls through to the else branch, which still shows the opponent's score.
                    if (MyRoundResult == null && _gameFinished)
                        MyScoreText = "-";
                    // The opponent's score stays hidden until the local player has played this
                    // round.
                    if (MyRoundResult == null && !_gameFinished)
                    {
                        MyScoreText = "your turn";
                        OppScoreText = "?";
                        OppWordsText = null;
                    }
                    else
                    {
                        OppScoreText = OppRoundResult.Score.ToString();
                        if (OppRoundResult.FoundWords != null)
                            OppWordsText = OppRoundResult.FoundWords.Count + (OppRoundResult.FoundWords.Count == 1 ? " word" : " words");
                        else
                            OppWordsText = "0 words";
                    }
                }
            }

            if (OppRoundResult == null || MyRoundResult == null)
            {
                // Equal ratios of 1 when a result is missing, so neither side is drawn larger.
                MyRatio = 1;
                OppRatio = 1;

                if (OppRoundResult != null)
                    RoundState = RoundState.MyTurn;
                else if(MyRoundResult != null)
                    RoundState = RoundState.WaitingOpp;
                else
                    RoundState = RoundState.Nothing;
            }
            else
            {
                // Raw scores become the ratios; for example 30 against 25 sets IWon, and 25
                // against 25 sets Tie.
                MyRatio = MyRoundResult.Score;
                OppRatio = OppRoundResult.Score;
                if (MyRatio == OppRatio)
                    RoundState = RoundState.Tie;
                else if (MyRatio > OppRatio)
                    RoundState = RoundState.IWon;
                else
                    RoundState = RoundState.HeWon;
            }

            OnObjectChanged();
        }

        public int? GameId { get; private set; }

        public string RoundText { get; private set; }
        public string MyScoreText { get; private set; }

        public string OppScoreText { get; private set; }

        public string MyWordsText { get; private set; }

        public string OppWordsText { get; private set; }

        public int MyRatio { get; private set; }

        public int OppRatio { get; private set; }

        public RoundState RoundState { get; set; }

        /// <summary>
        /// Setting this does not rebuild the texts; only the next Update uses it.
        /// </summary>
        public bool GameFinished
        {
            get => _gameFinished;
            set => _gameFinished = value;
        }

        public int TotalWords { get; set; }

        public string Seed { get; set; }

        public string Lang { get; set; }

        public void OnRoundItemClicked()
        {
            // A round without the local result opens nothing.
            if(MyRoundResult != null)
                TinyIoC.TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ShowRoundInfo(this);
        }

        public event EventHandler ObjectChanged;

        protected virtual void OnObjectChanged()
        {
            ObjectChanged?.Invoke(this, new EventArgs());
        }
    }
}
