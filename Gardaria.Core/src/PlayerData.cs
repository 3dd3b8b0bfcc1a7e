/*
 * Tracks the current player's game language, level statistics, coins and pro or trial state. These
 * values are recomputed from AuthorizationManager.CurrentPlayerInfo and Infrastructure.Storage.
 * The constructor subscribes to CurrentPlayerUpdated and runs Update, which resets cached values
 * when the player id changes and then refreshes language, coins and premium state. Changes are
 * announced as TinyMessenger messages. Statistics live in a LanguageSpecific object stored per
 * language and per anonymous or registered state, and each change is written back at once. Coins
 * spent by a registered player are kept as an uncommitted count in storage and subtracted from the
 * server balance.
 */
using Gardaria.Connect.Responses;
using Gardaria.Core.Messages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TinyIoC;
using TinyMessenger;

namespace Gardaria.Core
{
    public partial class PlayerData : IDisposable
    {
        /// <summary>
        /// The subscription lives until Dispose. Without disposing it, the handler keeps running
        /// Update on every CurrentPlayerUpdated message.
        /// </summary>
        private TinyMessageSubscriptionToken _subscription;
        /// <summary>
        /// Caches for the storage key last loaded and the two stored language choices. Update
        /// clears them when the player changes.
        /// </summary>
        private string _lastKey, _anonymousLanguage, _language;
        private int? _lastId;

        public PlayerData() 
        {
            Init();
        }

        private void Init()
        {
            _subscription = TinyIoCContainer.Messenger.Subscribe<CurrentPlayerUpdated>(updated => Update());
            Update();
        }

        private void Update()
        {
            // For an anonymous player both ids are null, so the first Update skips this reset.
            // SetLanguage still loads CurrentLanguage then, because _lastKey starts out null.
            if (_lastId != Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Id)
            {
                _lastId = Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Id;
                // Clearing _lastKey forces SetLanguage to reload statistics. Setting Coins to -1
                // ensures SetCoins sees a change and publishes the new balance.
                _language = _anonymousLanguage = _lastKey = null;
                Coins = -1;
                CurrentLanguage = new LanguageSpecific("en");
            }
            SetLanguage();
            SetCoins();
            RefreshPremiumStatus();
            SetShareStatus();
        }

        /// <summary>
        /// Because this is async void, Update goes on to SetCoins without waiting. The levels load
        /// and the message publish finish later.
        /// </summary>
        private async void SetLanguage()
        {
            var notAuthorized = Infrastructure.AuthorizationManager.CurrentPlayerInfo == null;
            // Anonymous players use the stored anonymous language. Registered players use the
            // server's PreferredGameLang, falling back to the stored registered language.
            var lang = notAuthorized ? AnonymousLanguage : Infrastructure.AuthorizationManager.CurrentPlayerInfo?.PreferredGameLang ?? Language;
            if (string.IsNullOrWhiteSpace(lang))
            {
                // For example, a device UI culture of "de" gives "de", while "ja" is not in the
                // list and gives "en".
                lang = AppEnvironment.AvailableLanguages.Contains(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower())
                        ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower()
                        : "en";
            }
            // For example, "de" for an anonymous player gives the key "LanguageSpecific_NR[de]".
            var specific = StorageKeys.LanguageSpecific(lang, notAuthorized);

            if (specific != _lastKey)
            {
                _lastKey = specific;
                if (notAuthorized)
                    AnonymousLanguage = lang;
                else
                    Language = lang;

                // Statistics stored for this language are loaded, or a fresh object with only
                // level 1 filled. CurrentLanguage is replaced before the await, so it is set even
                // while the levels are still loading.
                CurrentLanguage = Infrastructure.Storage.Get(specific, new LanguageSpecific(lang));
                await Infrastructure.WordArchive.LoadLevels(lang, CurrentLanguage.AvailableLevel);
                TinyIoCContainer.Messenger.PublishAsync(new PrefferedLangChangedMessage(this, lang));
            }

            // Anonymous players get level 1 for both values. This runs after the await whenever
            // the language changed.
            CurrentLanguage.SetCurrentLevel(Infrastructure.AuthorizationManager.CurrentPlayerInfo?.CurrentLevel ?? 1, Infrastructure.AuthorizationManager.CurrentPlayerInfo?.AvailableLevel ?? 1);
        }

        public void RefreshPremiumStatus()
        {
            var premiumTryOnId = Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Premium ?? 0;
            // The Premium value counts as pro only when XOR with a fixed constant equals the
            // player id plus 35. A Premium value of 0 never counts.
            var proChanged = (premiumTryOnId != 0 && (premiumTryOnId ^ 1315238)  == (Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Id ?? 0) + 35);
            var wasPro = IsPro;
            // Pro is sticky: once true it stays true for this instance, because the reset in
            // Update does not touch IsPro.
            IsPro = proChanged || IsPro || AppEnvironment.Current.ApplicationSettings.IsPro;
            var trialOn = TrialOn;
            TrialOn = Infrastructure.AuthorizationManager.CurrentPlayerInfo?.PremiumTryOn ?? false;
            // ProChangedMessage is sent only when the pro flag or the trial flag actually changed.
            if (IsPro != wasPro || trialOn != TrialOn)
            {
                TinyIoCContainer.Messenger.PublishAsync(new ProChangedMessage(this){ IsPro = IsPro, TrialOn = TrialOn });
            }
        }

        private void SetCoins()
        {
            var previous = Coins;
            if (Infrastructure.AuthorizationManager.CurrentPlayerInfo == null)
            {
                // For example, stored 25 becomes 20, and a missing key gives 20.
                Coins = Infrastructure.Storage.GetInt(StorageKeys.AnonymousCoins, 20);
                if (Coins > 20) //reset coins in case of login
                    Coins = 20;
            }
            else
            {
                // The key includes the player id, for example "UncommittedCoins[42]". Coins spent
                // but not yet committed are held there.
                var uncommittedKey = string.Format(StorageKeys.UncommittedCoins, Infrastructure.AuthorizationManager.CurrentPlayerInfo.Id);
                var uncommitted = Infrastructure.Storage.GetInt(uncommittedKey, 0);
                // For example, a server balance of 50 with 7 uncommitted gives 43. When the server
                // sends no coins, the previous value is kept, and a -1 from the reset becomes 0
                // below.
                if (Infrastructure.AuthorizationManager.CurrentPlayerInfo.Coins != null)
                    Coins = (Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Coins ?? 0) - uncommitted;
            }
            if (Coins < 0) Coins = 0;
            if (Coins != previous)
                TinyIoCContainer.Messenger.PublishAsync(new CoinsChangedMessage(this, Coins));
        }

        public async void SpendCoins(int coins)
        {
            // Zero or negative amounts are ignored. Spending more than the balance changes nothing
            // and sends no message.
            if (coins <= 0) return;
            var uncommittedKey = string.Format(StorageKeys.UncommittedCoins, Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Id ?? 0);
            if (Coins - coins >= 0)
            {
                Coins -= coins;
                if (Infrastructure.AuthorizationManager.CurrentPlayerInfo == null)
                {
                    Infrastructure.Storage.PutInt(StorageKeys.AnonymousCoins, Coins);
                }
                else
                {
                    // For example, 0 uncommitted plus 3 spent stores 3. Since that is above 1,
                    // CommitCoins is awaited if the last commit time in storage is more than five
                    // minutes old.
                    var uncommitted = Infrastructure.Storage.GetInt(uncommittedKey, 0);
                    if (uncommitted < 0) uncommitted = 0;
                    uncommitted += coins;
                    Infrastructure.Storage.PutInt(uncommittedKey, uncommitted);
                    if (uncommitted > 1)
                    {
                        var lastCommit = Infrastructure.Storage.GetDateTime(StorageKeys.LastCoinsCommit, DateTime.MinValue);
                        if(lastCommit < DateTime.UtcNow.AddMinutes(-5))
                            await Infrastructure.AuthorizationManager.CommitCoins();
                    }
                }
                TinyIoCContainer.Messenger.PublishAsync(new CoinsChangedMessage(this, Coins));
            }
        }

        /// <summary>
        /// Returns only after the server call for a registered player. The call is skipped for an
        /// anonymous player, who is always treated as done.
        /// </summary>
        public async Task ChangePrefferedGameLang(string lang)
        {
            var done = Infrastructure.AuthorizationManager.CurrentPlayerInfo == null; //anonymous user
            if (!done)
                done = await Infrastructure.AuthorizationManager.SetPrefferedLang(lang);
            if (done)
            {
                // Only the anonymous choice is stored here. For registered players, SetLanguage
                // takes the language from CurrentPlayerInfo.PreferredGameLang.
                if (Infrastructure.AuthorizationManager.CurrentPlayerInfo == null) AnonymousLanguage = lang;
                SetLanguage();
            }
        }

        public int Coins { get; private set; }
        public bool IsPro { get; private set; }
        public bool TrialOn { get; private set; }
        public LanguageSpecific CurrentLanguage { get; private set; }
        public MyPlayerInfo.ShareStatuses AvailableShareStatuses { get; private set; }

        /// <summary>
        /// The getter reads storage only while the cache is empty. The setter updates the cache and
        /// storage together; Language below works the same way for registered players.
        /// </summary>
        private string AnonymousLanguage
        {
            get { return _anonymousLanguage ?? (_anonymousLanguage = Infrastructure.Storage.Get(StorageKeys.CurrentLanguage(true))); }
            set
            {
                _anonymousLanguage = value;
                Infrastructure.Storage.Put(StorageKeys.CurrentLanguage(true), _anonymousLanguage);
            }
        }

        private string Language
        {
            get { return _language ?? (_language = Infrastructure.Storage.Get(StorageKeys.CurrentLanguage(false))); }
            set
            {
                _language = value;
                Infrastructure.Storage.Put(StorageKeys.CurrentLanguage(false), _language);
            }
        }

        public void Dispose()
        {
            _subscription?.Dispose();
            _subscription = null;
        }

        /// <summary>
        /// Call this method when the user plays a new game, it will save the statistics.
        /// </summary>
        /// <param name="untimed"></param>
        /// <param name="wordsfound"></param>
        /// <param name="wordstotal"></param>
        /// <param name="level"></param>
        public void AddPlayedGame(bool untimed, int wordsfound, int wordstotal, int level)
        {
            // The level is 1-based and indexes the 10-slot Levels array. For example, level 3,
            // untimed, with 12 words adds one to Levels[2].UntimedGamesPlayed and 12 to its words.
            var notAuthorized = Infrastructure.AuthorizationManager.CurrentPlayerInfo == null;
            if (CurrentLanguage.Levels[level - 1] == null)
            {
                CurrentLanguage.Levels[level - 1] = new LevelStatistics();
            }
            if (untimed)
            {
                CurrentLanguage.Levels[level - 1].UntimedGamesPlayed++;
                CurrentLanguage.Levels[level - 1].UntimedWordsFound += wordsfound;
            }
            else
            {
                CurrentLanguage.Levels[level - 1].TimedGamesPlayed++;
                CurrentLanguage.Levels[level - 1].TimedWordsFound += wordsfound;
            }
            // No available level is passed, so AvailableLevel stays unchanged.
            CurrentLanguage.SetCurrentLevel(level);
            // The whole object is saved under the key for its language and the current anonymous
            // or registered state.
            Infrastructure.Storage.Put(StorageKeys.LanguageSpecific(CurrentLanguage.PrefferedGameLang, notAuthorized), CurrentLanguage);
        }

        /// <summary>
        /// A null list is ignored. Each entry overwrites the stored counts for its level pack.
        /// </summary>
        public void UpdateLevelsStat(List<LevelStat> levelStats)
        {
            if (levelStats == null) return;
            foreach (var stat in levelStats)
            {
                SaveCurrentLevels(stat.LevelPack, stat.UntimedGamesPlayed, stat.UntimedAnswersFound, stat.TimedGamesPlayed, stat.TimedAnswersFound);
            }
        }

        /// <summary>
        /// Unlike AddPlayedGame, this replaces the counts instead of adding to them.
        /// </summary>
        private void SaveCurrentLevels(int level, int untimedGamesPlayed, int untimedWordsFound, int timedGamesPlayed, int timedWordsFound)
        {
            var notAuthorized = Infrastructure.AuthorizationManager.CurrentPlayerInfo == null;
            
            if (CurrentLanguage.Levels[level - 1] == null)
            {
                CurrentLanguage.Levels[level - 1] = new LevelStatistics();
            }
            CurrentLanguage.Levels[level - 1].UntimedGamesPlayed = untimedGamesPlayed;
            CurrentLanguage.Levels[level - 1].UntimedWordsFound = untimedWordsFound;
            CurrentLanguage.Levels[level - 1].TimedGamesPlayed = timedGamesPlayed;
            CurrentLanguage.Levels[level - 1].TimedWordsFound = timedWordsFound;
            Infrastructure.Storage.Put(StorageKeys.LanguageSpecific(CurrentLanguage.PrefferedGameLang, notAuthorized), CurrentLanguage);
        }

        /// <summary>
        /// True only for a non-blank language that differs from the current game language.
        /// </summary>
        public bool ShowLang(string lang)
        {
            return !string.IsNullOrWhiteSpace(lang) && lang != CurrentLanguage.PrefferedGameLang;
        }

        #region Inherited classes
        /// <summary>
        /// The contract namespace is fixed to "Gardaria", so already stored statistics keep
        /// matching this type's contract.
        /// </summary>
        [DataContract(Namespace = "Gardaria")]
        public class LanguageSpecific
        {
            [DataMember]
            public int CurrentLevel { get; private set; } = 1;

            [DataMember]
            public int AvailableLevel { get; private set; } = 1;

            [DataMember]
            public LevelStatistics[] Levels { get; private set; } = new LevelStatistics[10];
            public LanguageSpecific(string lang)
            {
                PrefferedGameLang = lang;
                Levels[0] = new LevelStatistics();
            }

            [DataMember]
            public string PrefferedGameLang { get; private set; }

            /// <summary>
            /// A level counts as completed at 50 or more games in total. For example, 30 untimed
            /// plus 20 timed gives 50, which counts.
            /// </summary>
            public int LevelsCompleted => Levels?.Count(x => (x?.TotalPlayed ?? 0) >= 50) ?? 0;

            public int CurrentLevelPosition => Levels[CurrentLevel - 1]?.TotalPlayed ?? 0;

            public bool CurrentLevelCompleted => (Levels[CurrentLevel - 1]?.TotalPlayed ?? 0) >= 50;

            /// <summary>
            /// True while AvailableLevel is below the array length, which is 10 for a new instance.
            /// </summary>
            public bool NextLevelAvailable => AvailableLevel < Levels.Length;

            /// <summary>
            /// True when the player is on the highest unlocked level and has completed it.
            /// </summary>
            public bool ShouldPurchaseNewLevel => CurrentLevel > 0 && CurrentLevel == AvailableLevel && CurrentLevelCompleted;

            /// <summary>
            /// LevelsChangedMessage is sent only on a change. For example, with current 2 and
            /// available 2, calling (2) does nothing, while (2, 3) sets available to 3 and
            /// publishes.
            /// </summary>
            public void SetCurrentLevel(int currentLevel, int? availableLevel = null)
            {
                if (currentLevel != CurrentLevel || (availableLevel != null && availableLevel.Value != AvailableLevel))
                {
                    CurrentLevel = currentLevel;
                    if (availableLevel != null)
                        AvailableLevel = availableLevel.Value;

                    TinyIoCContainer.Messenger.PublishAsync(new LevelsChangedMessage(this, CurrentLevel, AvailableLevel));
                }
            }
        }

        [DataContract(Namespace = "Gardaria")]
        public class LevelStatistics
        {
            [DataMember]
            public int UntimedGamesPlayed { get; set; }

            [DataMember]
            public int TimedGamesPlayed { get; set; }

            [DataMember]
            public int UntimedWordsFound { get; set; }

            [DataMember]
            public int TimedWordsFound { get; set; }

            /// <summary>
            /// This total decides completion in LevelsCompleted, CurrentLevelCompleted and
            /// CurrentLevelPosition.
            /// </summary>
            public int TotalPlayed => UntimedGamesPlayed + TimedGamesPlayed;
        }

        #endregion
    }

    
}
