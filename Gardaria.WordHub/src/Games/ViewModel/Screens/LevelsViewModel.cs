/*
 * Summarizes the player's progress across ten levels of the preferred game language: a row per
 * level, totals of games played and words found, and localized labels. Refresh rebuilds everything
 * from the player data, the stored seed word and the word archive. It runs when the view will
 * appear and again on each level-change or language-change message. The integer total setters
 * rebuild their own labels.
 */
#region Using Directives

using System;
using Gardaria.Core.Messages;
using Gardaria.Games.ViewModel.Buttons;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;

#endregion

namespace Gardaria.Games.ViewModel.Screens
{
    public class LevelsViewModel : BaseNavigatingViewModel
    {
        /// <summary>
        /// The -1 start values make the constructor's assignments of 0 pass the equality checks, so
        /// the labels are built at once.
        /// </summary>
        private int _levelsCompleted = -1;
        private int _gamesPlayed = -1;
        private int _wordsFound = -1;
        /// <summary>
        /// Sum of the archive's word counts across all levels, rebuilt by Refresh and read by the
        /// WordsFound setter.
        /// </summary>
        private int _totalWords;
        private string _wordsFoundLabel;
        private string _gamesPlayedLabel;
        private string _levelsCompletedLabel;
        private string _price;

        public PlayerViewModel MyPlayer { get; } = TinyIoC.TinyIoCContainer.Current.Resolve<PlayerViewModel>("CurrentPlayer");
        /// <summary>
        /// Ten rows are fixed; rows past the player's level statistics show zeros.
        /// </summary>
        public LevelViewModel[] Levels { get; } = new LevelViewModel[10];

        public LevelsViewModel()
        {
            LevelsCompleted = 0;
            GamesPlayed = 0;
            WordsFound = 0;
            _totalWords = 0;

            for (int i = 0; i < Levels.Length; i++)
            {
                Levels[i] = new LevelViewModel(i + 1);
            }
            // Sharing sends no game payload, and two of the social buttons are hidden.
            SocialButtons = new SocialButtonsViewModel(ActionOnShare) {YahooVisible = false, TfdVisible = false};
        }

        private void ActionOnShare(Connect.SocialNetworks socialNetworks)
        {
            MessengerSharingHelper.Share(TinyIoC.TinyIoCContainer.Messenger, this, socialNetworks, null);
        }

        #region Bindings

        public SocialButtonsViewModel SocialButtons { get; }

        /// <summary>
        /// Each change rebuilds the label through the count-aware noun lookup before notifying.
        /// </summary>
        public int LevelsCompleted
        {
            get { return _levelsCompleted; }
            set
            {
                if (_levelsCompleted == value) return;
                _levelsCompleted = value;
                LevelsCompletedLabel = GardariaResources.Current.GetNounString("levels_completed", _levelsCompleted);
                OnPropertyChanged();
            }
        }

        public string LevelsCompletedLabel
        {
            get { return _levelsCompletedLabel; }
            set
            {
                if (_levelsCompletedLabel == value) return;
                _levelsCompletedLabel = value;
                OnPropertyChanged();
            }
        }

        public int GamesPlayed
        {
            get { return _gamesPlayed; }
            set
            {
                if (_gamesPlayed == value) return;
                _gamesPlayed = value;
                GamesPlayedLabel = GardariaResources.Current.GetNounString("levels_games_played", _gamesPlayed);
                OnPropertyChanged();
            }
        }

        public string GamesPlayedLabel
        {
            get { return _gamesPlayedLabel; }
            set
            {
                if (_gamesPlayedLabel == value) return;
                _gamesPlayedLabel = value;
                OnPropertyChanged();
            }
        }

        public int WordsFound
        {
            get { return _wordsFound; }
            set
            {
                if (_wordsFound == value) return;
                _wordsFound = value;
                // With no words counted the ratio stays 0 instead of dividing by zero; for example
                // 30 found of 120 gives 0.25, which the "0%" format shows as "25%" (and 0 as "0%").
                var progress = _totalWords == 0 ? 0 : (float)_wordsFound / _totalWords;
                WordsFoundLabel = GardariaResources.Current.GetNounString("levels_words_found", _wordsFound, _totalWords, progress.ToString("0%"));
                OnPropertyChanged();
            }
        }

        public string WordsFoundLabel
        {
            get { return _wordsFoundLabel; }
            set
            {
                if (_wordsFoundLabel == value) return;
                _wordsFoundLabel = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region ViewModel Base

        /// <summary>
        /// Refresh runs now and again on each LevelsChangedMessage or PrefferedLangChangedMessage.
        /// </summary>
        public override void ViewWillAppear()
        {
            Refresh();
            Subscribe<LevelsChangedMessage>(message => { Refresh(); });

            Subscribe<PrefferedLangChangedMessage>(message => { Refresh(); });
        }

        public override void ViewDidAppear()
        {

        }

        /// <summary>
        /// Sums statistics over all ten levels and updates each row. It then sets the totals and
        /// raises OnObjectChanged, with the flow's loading flag raised throughout.
        /// </summary>
        private async void Refresh()
        {
            var viewManager = TinyIoC.TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ViewManager;
            viewManager.IsLoading = true;
            var wordsFound = 0;
            var gamesPlayed = 0;
            _totalWords = 0;

            int? savedGameLevel = null;
            // A seed word is stored per preferred game language; when present, its level is looked
            // up from the archive.
            var soredGame = Core.Infrastructure.Storage.Get<SeedWord>(Core.StorageKeys.SeedWord(Core.AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang));
            if (soredGame != null)
            {
                savedGameLevel = await Core.Infrastructure.WordArchive.GetLevelForWord(Core.AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang, soredGame.Word);
            }

            for (int i = 0; i < Levels.Length; i++)
            {
                var levelViewModel = Levels[i];

                Core.PlayerData.LevelStatistics statistics = null;
                if (Core.AppEnvironment.PlayerData.CurrentLanguage.Levels.Length > i)
                {
                    statistics = Core.AppEnvironment.PlayerData.CurrentLanguage.Levels[i];
                }

                // CurrentLevel is 1-based, so it is compared with i + 1.
                var isCurrentLevel = (i + 1 == Core.AppEnvironment.PlayerData.CurrentLanguage.CurrentLevel);
                var untimedWordsFound = statistics?.UntimedWordsFound ?? 0;
                var timedWordsFound = statistics?.TimedWordsFound ?? 0;
                var untimedGamesPlayed = statistics?.UntimedGamesPlayed ?? 0;
                var timedGamesPlayed = statistics?.TimedGamesPlayed ?? 0;

                wordsFound += untimedWordsFound + timedWordsFound;
                gamesPlayed += untimedGamesPlayed + timedGamesPlayed;

                // The last argument is true for every row when no game is saved; otherwise it is
                // true only for the saved word's level. For example, a saved word at level 3 marks
                // only index 2.
                levelViewModel.SetData(isCurrentLevel, 
                    Core.AppEnvironment.PlayerData.CurrentLanguage.AvailableLevel,
                    timedGamesPlayed, untimedGamesPlayed, timedWordsFound, untimedWordsFound,
                    !savedGameLevel.HasValue || savedGameLevel.Value == (i + 1));

                // Counts the words of the entries played in this level alone, as offline games
                // take the level's entries in order.
                var wordsPerLevel = await Core.Infrastructure.WordArchive.GetTotalWords(Core.AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang, i + 1, timedGamesPlayed + untimedGamesPlayed);
                _totalWords += wordsPerLevel;
            }

            // compute labels
            LevelsCompleted = Core.AppEnvironment.PlayerData.CurrentLanguage.LevelsCompleted;
            // WordsFound goes last because its label uses _totalWords, which is complete only
            // after the loop; -1 makes its setter rebuild the label when only the total changed.
            GamesPlayed = gamesPlayed;
            _wordsFound = -1;
            WordsFound = wordsFound;
            // One object-level notification follows the individual property changes.
            OnObjectChanged();
            viewManager.IsLoading = false;
        }

        #endregion
    }
}
