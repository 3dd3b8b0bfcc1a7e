/*
 * Shows one menu button per achievement value except None, each with an icon that reflects whether
 * the current player has earned it. The constructor fills a dictionary keyed by achievement with
 * locked-state icons. When the screen appears, the icons are updated from the cached player
 * statistics, the player info is renewed through the game manager, and the icons are updated
 * again. The dictionary's values are what AchievementsButtons exposes.
 */
using System;
using System.Collections.Generic;
using static Gardaria.Core.Infrastructure;
using Gardaria.WordHub;
using Gardaria.WordHub.ViewModel;
using Android.Graphics.Drawables;
using Gardaria.Connect.Responses;

namespace Gardaria.Games.ViewModel.Screens
{
    public class PlayerAchievementsViewModel : BaseNavigatingViewModel
    {
        private readonly WordHubGameFlow _gameFlow;
        private IDictionary<Achievements, MenuButtonViewModel> _achievementsButtons;

        public PlayerAchievementsViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
            _achievementsButtons = new Dictionary<Achievements, MenuButtonViewModel>();

            // None is skipped, so it never gets a button; passing false to GetIcon gives every
            // button its not-earned icon until the screen appears.
            foreach (Achievements achv in Enum.GetValues(typeof(Achievements)))
            {
                if (achv == Achievements.None)
                    continue;

                var nameAndDesc = ResourceHelper.GetNameAndDescription(achv);
                _achievementsButtons.Add(achv, new MenuButtonViewModel(nameAndDesc.Item1, nameAndDesc.Item2, null, false));
                _achievementsButtons[achv].Image = ResourceHelper.GetIcon(achv, false);
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it. The first update shows the cached
        /// state at once, and the second shows the renewed state. If the player info or its
        /// statistics are null, no refresh happens at all.
        /// </summary>
        public override async void ViewWillAppear()
        {
            var achievements = AuthorizationManager.CurrentPlayerInfo?.Statistics?.Achievements;
            if (achievements != null)
            {
                UpdateAchievements(achievements.Value);
                await Core.Infrastructure.GameManager.RenewPlayerInfo(AuthorizationManager.CurrentPlayerInfo);
                // If the renewed info has no achievements, the earlier value is kept, so Value
                // below is never read from null.
                achievements = AuthorizationManager.CurrentPlayerInfo?.Statistics?.Achievements ?? achievements;
                UpdateAchievements(achievements.Value);
                OnObjectChanged(nameof(ViewWillAppear));
            }
        }

        private void UpdateAchievements(Achievements achievements)
        {
            foreach (Achievements achv in Enum.GetValues(typeof(Achievements)))
            {
                if (_achievementsButtons.ContainsKey(achv))
                {
                    // Achievements is used as a bit set here. Only keys in the dictionary are
                    // touched, so None is skipped.
                    _achievementsButtons[achv].Image = ResourceHelper.GetIcon(achv, achievements.HasFlag(achv));
                }
            }
        }

        public ICollection<MenuButtonViewModel> AchievementsButtons
        {
            get { return _achievementsButtons.Values; }
        }
    }
}
