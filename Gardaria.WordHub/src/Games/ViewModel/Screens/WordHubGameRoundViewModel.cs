/*
 * Runs one round of a scrambled-word game. Initialize loads a seed word and any earlier round
 * result, rebuilds the found-word list and chooses timed or untimed mode. Start drives a countdown
 * through an animator feeding OnTick, a per-second stopwatch and a repeating hint-nudge timer.
 * Typed input goes through SetInputText, which validates it, and AddWord, which records, scores
 * and saves the word. End stops everything, saves or clears stored progress and reports the result
 * to the game flow. Pause and Start bracket the coins dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Gardaria.Commons.Animation;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.Games.WordHub;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.CommonShared;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;

namespace Gardaria.Games.ViewModel.Screens
{
	public class WordHubGameRoundViewModel : BaseNavigatingViewModel
	{
		private readonly WordHubGameFlow _gameFlow;
		/// <summary>
		/// Fixed hint allowance in multiplayer; single player uses the coin balance instead (see
		/// Initialize).
		/// </summary>
		private const int HintsForRound = 10;
		/// <summary>
		/// Round length in milliseconds; the animator runs from 0 to 1 and OnTick scales that value
		/// by this constant.
		/// </summary>
		public const int NewRoundTime = 120000;
		public const int HintAnimateTimeout = 10000;
        /// <summary>
        /// Null means untimed; OnTick then ignores animator updates.
        /// </summary>
        private TimeSpan? _roundTime;
		private int _currentScores;
		private string _timer;
		private bool _isPlaying, _showQuitButton;
		private IAnimator _animator;
		/// <summary>
		/// Last processed tick in 10 ms buckets, so OnTick only does work when the bucket changes.
		/// </summary>
		private int _lastTick;
		private bool _isTimeUp;
		private bool _showGameProgress;
		private bool _isUntimed;
	    private SeedWord _seedWord;
		private RoundResult _roundResult;
		/// <summary>
		/// Elapsed time of a timed round, written by OnTick; Start resumes the animator from it
		/// after a pause.
		/// </summary>
		private float _elapsedMillisecond;
		private bool _running;
		private bool _isMultiplayer;
		/// <summary>
		/// Seconds counted by StopWatchTick since the last Start, passed to SaveGame.
		/// </summary>
		private int _elapsedSeconds;
		private string _scoreLabel;
		private string _wordsLabel;
		private Timer _hintAnimationTimer;
		private int _availableHints;
		/// <summary>
		/// Input lengths at which hints were taken for the word currently being typed; attached to
		/// that word in AddWord.
		/// </summary>
		List<int> _hintUse;
		private string _inputText;
		public Action<float> ProgressUpdater { get; set; }
		public ActionButtonViewModel HintButton{ get; set; }
		public event EventHandler<EventArgs> NoHint;
		public event EventHandler<EventArgs> AnimateHintButton;

        public WordHubGameRoundViewModel(WordHubGameFlow gameFlow)
		{
			_gameFlow = gameFlow;
			_gameFlow.PropertyChanged += GameFlow_PropertyChanged;
			QuitCommand = new DelegateCommand (OnQuit);
			FoundWords = new ObservableCollection<WordViewModel> ();
			HintButton = new ActionButtonViewModel () {
				Title = GardariaResources.Current.GetString ("game_hint"),
				ButtonType = ActionButtonViewModel.ActionButtonType.Coins,
				ClickCommand = OnHintClicked
			};
			_gameFlow.BackButtonPressed += GameFlow_BackButtonPressed;
		}

		void GameFlow_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			switch (e.PropertyName) {
				case nameof (_gameFlow.PlayingRound):
					break;
			}
		}

		public bool IsFinished { get; private set; }

		public string ScrambledWord {
			get {
				if (_seedWord != null) {
					return _seedWord.ScrambledWord;
				}
				return "";
			}
		}
		public ObservableCollection<WordViewModel> FoundWords { get; }

		public int AnswersCount {
			get {
				return _seedWord?.Answers.Length ?? 0;
			}
		}

		/// <summary>
		/// Hints are capped by coins. For example, 3 coins and 10 multiplayer hints gives 3.
		/// </summary>
		public int CurrentGameHints {
			get {
				return Math.Min(AppEnvironment.PlayerData.Coins, _availableHints);
			}
		}

		public int CurrentScores {
			get {
				return RoundResult?.Score ?? 0;
			}
			set {
				if (RoundResult == null || value == RoundResult.Score) {
					return;
				}
				RoundResult.Score = value;
				OnPropertyChanged ();
			}
		}

		public string InputText {
			get {
				return _inputText ?? "";
			}
			set {
				// Clearing the input starts a fresh hint record for the next word.
				if (string.IsNullOrWhiteSpace (value)) {
					_hintUse = new List<int> ();
				}
				_inputText = value;
			}
		}
		/// <summary>
		/// Marks matching found words as Selected so they can be highlighted. Returns the word's
		/// score if it is a new answer, otherwise 0.
		/// </summary>
		public int SetInputText (string inputText){
			foreach (var word in FoundWords) {
				word.Selected = inputText.Equals (word.Word, StringComparison.CurrentCultureIgnoreCase);
			}
			InputText = inputText;
			if (CheckWord (InputText)) {
				ResetHintAnimation ();
				return AddWord (InputText);
			}
			return 0;
		}

		public string Timer
		{
			get { return _timer; }
		    set {
				if (value == _timer) {
					return;
				}
				_timer = value;
				OnPropertyChanged ();
			}
		}

		public bool IsTimeUp {
			get {
				return _isTimeUp;
			}
			set {
				if (value.Equals(_isTimeUp)) {
					return;
				}
				_isTimeUp = value;
				OnPropertyChanged ();
			}
		}

		public bool ShowGameProgress {
			get {
				return _showGameProgress;
			}
			set {
				if (value.Equals(_showGameProgress)) {
					return;
				}
				_showGameProgress = value;
				OnPropertyChanged ();
			}
		}

        public ICommand QuitCommand { get; private set; }

		public void Start ()
		{
			_isPlaying = true;
			IsTimeUp = false;
			ResetHintAnimation ();
			if (_roundTime.HasValue) {
				if (_animator == null) {
				    _animator = CommonShared.Animator.Create(0, 1);
					_animator.AddUpdateListener (OnTick);
					if (ProgressUpdater != null) {
						// Listeners are attached only when the animator is created, so
						// ProgressUpdater must be set before the first Start.
						_animator.AddUpdateListener (ProgressUpdater);
					}
				}
				// Resumes where the round stopped. For example, 30000 ms elapsed sets the value to
				// 0.25 and the duration to 90000 ms.
				_animator.CurrentValue = _elapsedMillisecond / NewRoundTime;
				_animator.SetDuration (NewRoundTime - (long)_elapsedMillisecond);
				_animator.Start ();
			}
			//send trial
			if (_elapsedMillisecond > 0)
				Core.Infrastructure.AuthorizationManager.RegTrial();

			// StopWatchTick increments at once, so the count starts at 1.
			_elapsedSeconds = 0;
			StopWatchTick ();
		}

		private void ResetHintAnimation ()
		{
			// While playing with hints left, this restarts the 10 s countdown. Otherwise the timer
			// is stopped and discarded.
			if (_isPlaying && _availableHints > 0) {
				if (_hintAnimationTimer == null) {
					_hintAnimationTimer = new Timer (HintAnimateTimeout) {
						AutoReset = true
					};
					_hintAnimationTimer.Elapsed += HintAnimationTimer_Elapsed;
				}
				_hintAnimationTimer.Stop ();
				_hintAnimationTimer.Start ();
			} else {
				_hintAnimationTimer?.Stop ();
				_hintAnimationTimer = null;
			}
		}

		private void HintAnimationTimer_Elapsed (object sender, ElapsedEventArgs e)
		{
			// Elapsed fires on a thread-pool thread, so subscribers of AnimateHintButton are not
			// on the UI thread.
			if (_isPlaying) {
				AnimateHintButton?.Invoke (this, EventArgs.Empty);
			}

		}
		private void StopWatchTick ()
		{
			if (_isPlaying) {
				_elapsedSeconds++;
				// Reschedules itself every second until _isPlaying turns false.
				Task.Delay (TimeSpan.FromSeconds (1)).ContinueWith (_ => {
					StopWatchTick ();
				});
			}
		}

		/// <summary>
		/// This is async void, so callers get control back before the untimed seed-word save
		/// completes.
		/// </summary>
		public async void Initialize (SeedWord seedWord, bool isUntimed, bool isMultiplayer, string lang, int roundNumber = 0, RoundResult roundResult = null)
		{
			if (seedWord == null) {
				return;
			}
			_seedWord = seedWord;
			_isPlaying = true;
			_isUntimed = isUntimed;
			_elapsedMillisecond = 0;
			RoundResult = roundResult ?? new RoundResult {
				FoundWords = new ObservableCollection<string> (),
				RoundNumber = roundNumber,
			};
			// A stored result that already holds every answer ends the round straight away.
			if (RoundResult.FoundWords.Count == seedWord.Answers.Length) {
				End (true);
				return;
			}

			RoundResult.Lang = lang ?? AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang;
			FoundWords.Clear ();
			for (int i = 0; i < RoundResult.FoundWords.Count; i++) {
				var word = RoundResult.FoundWords [i];
				// HintUse entries are pairs of [found-word index, input length when the hint was
				// taken]. This keeps the pairs for word i.
				var hints = RoundResult.HintUse?.Where (x => x [0] == i).Select (x => x [1]).ToList ();
				// Inserting at 0 keeps the newest word first, the same order AddWord uses.
				FoundWords.Insert (0, new WordViewModel (word.ToUpper (), hints?.ToArray ()));
			}
			WordsLabel = GardariaResources.Current.GetNounString ("game_words_label", FoundWords.Count);
			ScoreLabel = GardariaResources.Current.GetNounString ("game_score_label", RoundResult.Score);
			OnPropertyChanged (nameof(ScrambledWord));
			OnPropertyChanged (nameof(AnswersCount));
			InputText = string.Empty;
			_isMultiplayer = isMultiplayer;
			_availableHints = _isMultiplayer ? HintsForRound : AppEnvironment.PlayerData.Coins;
			Timer = "";
			if (_isUntimed) {
				_roundTime = null;
				ShowGameProgress = false;
				//save the seedword immediatelly for backup purpose
				await Storage.PutAsync (StorageKeys.SeedWord (RoundResult.Lang), seedWord);
			} else {
				_roundTime = TimeSpan.FromMilliseconds (NewRoundTime);
				ShowGameProgress = true;
			}
			if (Math.Abs (_elapsedMillisecond) < 0.0001)
				_gameFlow.Sound (Sounds.NewGame);
			SetHintButton ();
			OnObjectChanged (nameof(Initialize));
		}

		public RoundResult RoundResult {
			get {return _roundResult;}
			// FoundWords and CurrentScores derive from the result, so their change notifications
			// are raised as well.
			private set {
				if (Equals (value, _roundResult)) {
					return;
				}
				_roundResult = value;
				OnPropertyChanged (nameof (RoundResult));
				OnPropertyChanged (nameof (FoundWords));
				OnPropertyChanged (nameof (CurrentScores));
			}
		}

		public string ScoreLabel {
			get { return _scoreLabel; }
			set {
				if (_scoreLabel == value) {
					return;
				}
				_scoreLabel = value;
				OnPropertyChanged ();
			}
		}

		public string WordsLabel {
			get { return _wordsLabel; }
			set {
				if (_wordsLabel == value) {
					return;
				}
				_wordsLabel = value;
				OnPropertyChanged ();
			}
		}

		public Func<char, bool> Selector { get; set; }

		public void End (bool finished)
		{
			// Clearing _isPlaying first makes the timers stop rescheduling. It also lets
			// ResetHintAnimation below dispose the hint timer.
			_isPlaying = false;
			IsFinished = finished;
			IsTimeUp = false;
			
			if (_animator != null) {
				_animator.Stop ();
			}
			ResetHintAnimation ();
			if(!_isMultiplayer)
				Core.Infrastructure.GameManager.SaveGame (_seedWord, RoundResult, _isUntimed, _elapsedSeconds, finished);

			//remove the saved games if finished
		    if (_isUntimed && finished)
		    {
		        // A finished untimed game has nothing left to resume, so its stored seed word,
		        // result and saved games are removed.
		        Storage.Delete (StorageKeys.SeedWord (RoundResult.Lang));
		        Storage.Delete (StorageKeys.RoundResult (RoundResult.Lang));
		        Storage.Delete (StorageKeys.SavedGames(RoundResult.Lang));
		    }

			_gameFlow.OnRoundOver (RoundResult, _seedWord, _isUntimed, IsFinished);
			_gameFlow.StopSounds ();
		}

		private void GameFlow_BackButtonPressed (object sender, EventArgs e)
		{
			OnQuit ();
		}

		private void OnHintClicked ()
		{
			ResetHintAnimation ();
			if (CurrentGameHints > 0) {
				string nextLetters = FindNextLetters (InputText);
				if (!string.IsNullOrWhiteSpace (nextLetters)) {
					// The input length is recorded even if Selector rejects the letter. A coin is
					// spent only when Selector accepts it.
					_hintUse?.Add (InputText.Length);
					// Example: input "CA" with unfound answers "cat" and "cart" returns "T", and
					// Selector('T') is asked to apply it.
					if (Selector != null && Selector (nextLetters [0])) {
						AppEnvironment.PlayerData.SpendCoins (1);
						_availableHints--;
					}
				} else {
					NoHint?.Invoke (this, EventArgs.Empty);
				}
			} else if (!_isMultiplayer || _availableHints > 0) {
				if (Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo == null) {
					_gameFlow.OnMessage (GardariaResources.Current.GetString ("get_coins_on_login"));
				} else {
					var dialog = _gameFlow.ShowDialog<CoinsDialogViewModel> ();
					dialog.Dismissed += ViewModel_Dismissed;
					Pause ();
				}
			} else {
				NoHint?.Invoke (this, EventArgs.Empty);
				_gameFlow.OnMessage (GardariaResources.Current.GetString ("game_hint_no_available"));
			}
			SetHintButton ();
		}

		/// <summary>
		/// Resumes the round and, in single player, refreshes the hint allowance from the possibly
		/// changed coin balance.
		/// </summary>
		void ViewModel_Dismissed (object sender, EventArgs e)
		{
			(sender as BaseDialogViewModel).Dismissed -= ViewModel_Dismissed;
			Start ();
			if (!_isMultiplayer) {
				_availableHints = AppEnvironment.PlayerData.Coins;
			}
		}

		private string FindNextLetters (string inputText)
		{
			if (inputText == null || _seedWord?.Answers == null) {
				return null;
			}
			try {
				// Picks the shortest unfound answer beginning with the input and returns its
				// remaining letters. Any exception yields null.
				var nextWord = _seedWord.Answers.Where (x => x.StartsWith (inputText, StringComparison.CurrentCultureIgnoreCase))
					.Except (FoundWords.Select (x => x.Word), StringComparer.CurrentCultureIgnoreCase)
					.OrderBy (x => x.Length)
					.FirstOrDefault ();
				if (nextWord != null) {
					return nextWord.Substring (inputText.Length, nextWord.Length - inputText.Length);
				}
			} catch {
				// ignored
			}
			return null;
		}

		public void OnQuit ()
		{
			if (_isUntimed) {
				// A true result ends the untimed round unfinished so it stays saved. False ends it
				// as finished, and a null result does nothing.
				_gameFlow.AskYesNo (GardariaResources.Current.GetString ("game_untimed_quit_question"), null, (result) => {
					if (result.HasValue) {
						End (!result.Value);
					}
				}, GardariaResources.Current.GetString ("game_untimed_quit_yes"),
					GardariaResources.Current.GetString ("game_untimed_quit_no"));
				return;
			}
			string question = _isMultiplayer ? "game_quit_question" : "game_single_quit_question";
			// Timed rounds end, as finished, only on an explicit yes.
			_gameFlow.AskYesNo (GardariaResources.Current.GetString (question), null, (result) => {
				if (result == true) {
					End (true);
				}
			});
		}

		private void SetHintButton ()
		{
			// Only multiplayer with hints left shows a hint count in the title.
			HintButton.Title = _isMultiplayer && _availableHints > 0
				? GardariaResources.Current.GetNounString ("game_hints", CurrentGameHints, CurrentGameHints)
				: GardariaResources.Current.GetString ("game_hint");
		}
		/// <summary>
		/// Checkword by current live game
		/// </summary>
		/// <param name="word"></param>
		public bool CheckWord (string word)
		{
			// Case-insensitive, so the answer must exist and not already be found. A seed word and
			// result must be loaded first.
			if (_seedWord.Answers.Any (x => x.Equals (word, StringComparison.CurrentCultureIgnoreCase)) &&
			     !RoundResult.FoundWords.Contains (word, StringComparer.CurrentCultureIgnoreCase)) {
				return true;
			}
			return false;
		}
		public int AddWord (string word)
		{
			_gameFlow.Sound (Sounds.Win);
			// Found words are stored in lower case.
			RoundResult.FoundWords.Add (word.ToLower ());

			// Index of the new word in RoundResult.FoundWords, the same index Initialize filters
			// HintUse by.
			int hintUseIndex = RoundResult.FoundWords.Count - 1;
			if (_hintUse != null) {
				RoundResult.HintUse = RoundResult.HintUse ?? new List<int []> ();
				foreach (var hint in _hintUse) {
					RoundResult.HintUse.Add (new [] { hintUseIndex, hint });
				}
			}
			FoundWords.Insert (0, new WordViewModel (word, _hintUse?.ToArray ()));
			InputText = "";
			// Scored after insertion, so the untimed ratio already counts this word.
			var score = ScoreWord (word);
			CurrentScores += score;
			WordsLabel = GardariaResources.Current.GetNounString ("game_words_label", FoundWords.Count);
			ScoreLabel = GardariaResources.Current.GetNounString ("game_score_label", RoundResult.Score);
			//save result
			if (_isUntimed) {
				// Untimed results are saved after each word; the save is not awaited.
				Storage.PutAsync (StorageKeys.RoundResult (RoundResult.Lang), RoundResult);
			}
			if (AnswersCount == FoundWords.Count) {
				End (true);
			}
			return score;
		}

		private int ScoreWord(string letters)
		{
			if (_isUntimed) {
				// Untimed rounds score by progress. With 10 answers, the 3rd word gives 0.3 and
				// scores 1, the 5th scores 2, and the 7th scores 3.
				double ratio = FoundWords.Count / (double)AnswersCount;
				if (ratio <= 0.333) {
					return 1;
				}
				if (ratio <= 0.666) {
					return 2;
				}
				return 3;
			}
				
			return Score (letters);
		}

		/// <summary>
		/// Indexed by word length 0 through 11. Words under 3 letters score 0, 5 letters score 5
		/// and 7 letters score 13.
		/// </summary>
		static readonly int[] ScoreByLength = { 0, 0, 0, 2, 3, 5, 8, 13, 21, 34, 55, 89 };
		/// <summary>
		/// score of current live game
		/// </summary>
		/// <param name="word"></param>
		public static int Score (string word)
		{
			
			return ScoreByLength[word.Length];
		}

		public void TimesUp ()
		{
			// The _isPlaying guard makes a second call a no-op.
			if (_isPlaying) {
				End (true);

			}
		}

		public void OnTick (float animationValue)
		{
			if (!_roundTime.HasValue) {
				return;
			}
			// Value 0.5 gives tick 6000. A value of 1 is always processed so the final second is
			// shown.
			int currentTick = (int)(NewRoundTime * animationValue / 10);
			if (currentTick != _lastTick || Math.Abs(animationValue - 1.0) < 0.0001) {
				_elapsedMillisecond = NewRoundTime * animationValue;
				// Remaining time is clamped at zero. For example, value 0.9 gives 108000 ms
				// elapsed, 12 s left and "00:12".
				TimeSpan diff = _roundTime.Value.Subtract (TimeSpan.FromMilliseconds(_elapsedMillisecond));
				if (diff.TotalMilliseconds < 0) {
					diff = TimeSpan.FromMilliseconds (0);
				}
				Timer = diff.ToString (@"mm\:ss");
				if (diff.TotalSeconds <= 15) {
					// Under 15 s left, IsTimeUp is set and the ticking sound plays once.
					if (!IsTimeUp) {
						IsTimeUp = true;
						_gameFlow.Sound (Sounds.Ticking);
					}
				} else {
					IsTimeUp = false;
				}

				// The round ends once the remaining time is within 10 ms of zero.
				if (_isPlaying && Math.Abs(diff.TotalMilliseconds) < 10)
				{
					TimesUp ();
				}
				_lastTick = currentTick;
			}
		}
		
		public void Pause ()
		{
			// Elapsed time is kept so Start can resume. Single-player untimed progress is saved as
			// unfinished.
			_isPlaying = false;
			if (!_isMultiplayer) {
				if(_isUntimed)
					Core.Infrastructure.GameManager.SaveGame (_seedWord, RoundResult, _isUntimed, _elapsedSeconds, false);
				//send trial period
				Core.Infrastructure.AuthorizationManager.RegTrial();
			}
			_animator?.Stop ();
		}

		public override void ViewUnloaded ()
		{
			base.ViewUnloaded ();
			_animator?.Stop ();
			// Dropping the animator makes the next Start build a new one with its listeners.
			_animator = null;
		}

	}

	/// <summary>
	/// A found word shown in the list. Selected switches its colour, and HintUse holds the input
	/// lengths where hints were used.
	/// </summary>
	public class WordViewModel
	{
		public WordViewModel (string word, int []hintUse)
		{
			HintUse = hintUse;
			Word = word;
		}
		public Android.Graphics.Color Color {
			get {
				if(Selected){
					return GardariaResources.Colors.AlreadyFoundWord;
				}
				return Games.WordHub.ViewModel.FoundWordViewModel.FoundColors.FillColor;
			}
		}
		public bool Selected { get; set; }	
		public string Word { get; }
		public int [] HintUse { get; }
	}
}
