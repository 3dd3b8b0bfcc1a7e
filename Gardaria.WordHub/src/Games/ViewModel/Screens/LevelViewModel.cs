using System;
using System.Linq;
using Gardaria.Core;
using Gardaria.Core.Purchases;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Screens
{
    /// <summary>
    /// One level of the levels screen. A level is completed after 50 games; a locked level right
    /// after the last unlocked one can be bought, and an unlocked one played timed or untimed.
    /// </summary>
    public class LevelViewModel
    {
        private const int GamesToComplete = 50;
        private readonly int _level;
        private int _availableLevel;
        private bool _canPlay;

        public LevelViewModel(int level)
        {
            _level = level;
            LevelTitle = GardariaResources.Current.GetString("level_title", level);
        }

        public event EventHandler PriceUpdated;

        public string LevelTitle { get; }
        public string LevelDescription { get; private set; }
        public string TimedDescription { get; private set; }
        public string UntimedDescription { get; private set; }

        /// <summary>
        /// Share of the games that complete the level, from 0 to 1.
        /// </summary>
        public float Progress { get; private set; }
        public bool LevelUnlocked => _level <= _availableLevel;
        public bool IsCurrent { get; private set; }
        public bool BuyButtonVisible => _level == _availableLevel + 1;
        public string Price { get; private set; }
        public bool TimedButtonEnabled => LevelUnlocked && _canPlay;
        public bool UntimedButtonEnabled => LevelUnlocked && _canPlay;

        /// <summary>
        /// canPlay is false while a saved game of another level waits to be finished.
        /// </summary>
        public void SetData(bool isCurrent, int availableLevel, int timedGames, int untimedGames, int timedWords, int untimedWords, bool canPlay)
        {
            var resources = GardariaResources.Current;
            IsCurrent = isCurrent;
            _availableLevel = availableLevel;
            _canPlay = canPlay;
            Progress = Math.Min(timedGames + untimedGames, GamesToComplete) / (float)GamesToComplete;
            LevelDescription = LevelUnlocked ? resources.GetString("level_progress", timedGames + untimedGames, GamesToComplete) : resources.GetString("level_locked");
            TimedDescription = resources.GetString("level_timed_description", timedGames, timedWords);
            UntimedDescription = resources.GetString("level_untimed_description", untimedGames, untimedWords);
            if (BuyButtonVisible && Price == null)
            {
                InAppStore.Current.GetInAppProduct(new[] { resources.GetString("sku_levels", _level) }, products =>
                {
                    Price = products?.FirstOrDefault()?.Price;
                    PriceUpdated?.Invoke(this, EventArgs.Empty);
                });
            }
        }

        public void BuyButton_Click()
        {
            InAppStore.Current.PurchaseLevel(AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang, _level);
        }

        public void TimedGame_Click()
        {
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().PlayOffline(false, _level);
        }

        public void UntimedGame_Click()
        {
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().PlayOffline(true, _level);
        }
    }
}
