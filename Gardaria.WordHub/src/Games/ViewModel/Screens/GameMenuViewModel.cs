/*
 * Drives the game menu screen: it sorts the player's games, invitations and friends into fixed
 * sections that the view binds to, and sends menu button taps to other screens. The GameManager's
 * GamesUpdated event is checked and handed to GamesUpdated on the UI thread, which refills each
 * section and, for results carrying statistics, the friend invitations and the stored game. A
 * change of the current player empties every section and map except for the random-challenge
 * entry, then raises CollectionCleaned. ViewWillAppear asks for a refresh and reloads all sections
 * when the preferred game language differs from the one used at the last reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Gardaria.Connect;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Core.Events;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using Gardaria.Games.WordHub;
using Gardaria.Games.WordHub.Connect.WordHub.Responses;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.Games.WordHub.ViewModel.Menu;
using Gardaria.CommonShared;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Screens
{
    public class GameMenuViewModel : BaseNavigatingViewModel, INotifyPropertyChanged
    {
        private readonly GameManager _gameManager;
        /// <summary>
        /// Milliseconds since the random game was created, kept only up to two minutes; otherwise
        /// null.
        /// </summary>
        private int? _elapsedTime;
        /// <summary>
        /// Emptied together with the sections whenever the current player changes.
        /// </summary>
        private readonly Dictionary<int, GameViewModel> _allGames = new Dictionary<int, GameViewModel>();
        private Dictionary<Sections, GameSection> _sections = new Dictionary<Sections, GameSection>();
        private readonly HashSet<int> _challengesOpponentId = new HashSet<int>();
        private readonly Dictionary<int, Sections> _containerMappings = new Dictionary<int, Sections>();
        /// <summary>
        /// True while GamesUpdated is filling the sections; an update event arriving meanwhile is
        /// reported as an error and dropped.
        /// </summary>
        private bool _updatingGames;
        public event EventHandler CollectionCleaned;
        public event EventHandler UpdatingCompleted;
        public event EventHandler FriendsUpdatingCompleted;

        private DelegateCommand<string> _onButtonClickedCommand;
        public string Version { get; } = GardariaResources.Current.GetString("settings_version");

        public int? ElapsedTime
        {
            get { return _elapsedTime; }
            // Raises PropertyChanged only on a real change, e.g. null to 90000, not 90000 to
            // 90000.
            private set
            {
                if (_elapsedTime != value)
                {
                    _elapsedTime = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Created once and re-added to the Challenges section after every clear, so that section
        /// always starts with this entry.
        /// </summary>
        private ChallengesViewModel _randomGameViewModel;

        public GameMenuViewModel(GameManager gameManager)
        {
            _gameManager = gameManager;
            _gameManager.GamesUpdated += gameManager_GamesUpdated;
            Core.Infrastructure.AuthorizationManager.PropertyChanged += AuthorizationManager_PropertyChanged;
            _randomGameViewModel = ChallengesViewModel.CreateRandomChallenge();

            // Replaces the empty dictionary from the field initializer with one section per menu
            // category.
            _sections = new Dictionary<Sections, GameSection>()
            {
                {Sections.MyTurn, new GameSection(Sections.MyTurn)},
                {Sections.OpponentsTurn, new GameSection(Sections.OpponentsTurn)},
                {Sections.Invitations, new GameSection(Sections.Invitations)},
                {Sections.Games, new GameSection(Sections.Games)},
                {Sections.Challenges, new GameSection(Sections.Challenges)},
                {Sections.StoredGames, new GameSection(Sections.StoredGames)}, 
            };

            _sections[Sections.Challenges].Add(_randomGameViewModel);
        }
        
        public string ChallengesHeader { get; set; }
        public string ActiveGamesHeader { get; set; }
        public string WaitingGamesHeader { get; set; }
        public string CompletedGamesHeader { get; set; }

        public bool UpdatingGames => _updatingGames;

        public Dictionary<Sections, GameSection> Games => _sections;

        void AuthorizationManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other AuthorizationManager property change is ignored.
            if (e.PropertyName == nameof(Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo))
            {
                DeviceHelper.RunOnUiThread(() =>
                {
                    foreach (var pair in _sections)
                    {
                        pair.Value.Clear();
                    }

                    // Clear removed the random-challenge entry as well, so it is put back first.
                    _sections[Sections.Challenges].Add(_randomGameViewModel);
                    _containerMappings.Clear();
                    _challengesOpponentId.Clear();
                    _allGames.Clear();
                    if (CollectionCleaned != null)
                    {
                        CollectionCleaned(this, EventArgs.Empty);
                    }
                });
            }
        }

        /// <summary>
        /// Any other button name does nothing; the game flow is resolved from the container on each
        /// click.
        /// </summary>
        public void OnButtonClicked(string buttonName)
        {
            if (buttonName == "Achievement")
            {
                TinyIoCContainer.Current.Resolve<WordHubGameFlow>().Show<PlayerAchievementsViewModel>(null);
            }
            else if (buttonName == "Ranking")
            {
                TinyIoCContainer.Current.Resolve<WordHubGameFlow>().Show<LeaderboardViewModel>(null);
            }
            else if (buttonName == "Statistics")
            {
                TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ShowPlayerStatistics();
            }
        }

        void gameManager_GamesUpdated(object sender, UpdateGamesEventArgs e)
        {
            // Without a logged-in player the result is dropped silently, with no error message.
            if (Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo == null)
            {
                return;
            }
            
            // A busy or failed update publishes an error; word levels are loaded only for a
            // successful update that arrives while no update is running.
            if (_updatingGames || !e.Successfull)
            {
                TinyIoCContainer.Messenger.PublishAsync(new ErrorMessage(this, e.ErrorType, e.ErrorMessage));
                // A failed result that still carries GameInfos, arriving while nothing is
                // updating, goes on to refill the sections.
                if (_updatingGames || e.GameInfos == null)
                {
                    return;
                }
            }
            else
            {
                Core.Infrastructure.WordArchive.LoadLevels(AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang, AppEnvironment.PlayerData.CurrentLanguage.AvailableLevel);
            }
             
            var gameInfos = e.GameInfos;
            DeviceHelper.RunOnUiThread(() => GamesUpdated(gameInfos));
        }

        void GamesUpdated(GameInfos gameInfos)
        {
            var timer = Stopwatch.StartNew();
            timer.Start();
            _updatingGames = true;

            if (gameInfos.RandomGameCreatedDelta != null)
            {
                // 1000 * 60 * 2 = 120000 ms.
                var twoMinutesInMillis = 1000 * 60 * 2;

                var value = gameInfos.RandomGameCreatedDelta.Value;
                // A delta of 90000 shows 90000; a delta of 150000 exceeds 120000 and clears
                // ElapsedTime.
                if (value > twoMinutesInMillis)
                {
                    ElapsedTime = null;
                }
                else
                {
                    ElapsedTime = value;
                }
            }
            else
            {
                ElapsedTime = null;
            }
                       
            // Each section gets only the items GameSection.GetGameState assigns to it; a null
            // Games or Invitations list is passed on as null.
            _sections[Sections.MyTurn].Update(gameInfos.Games?.Where(x => GameSection.GetGameState(x) == Sections.MyTurn));
            _sections[Sections.OpponentsTurn].Update(gameInfos.Games?.Where(x => GameSection.GetGameState(x) == Sections.OpponentsTurn), gameInfos.Invitations?.Where(x => GameSection.GetGameState(x) == Sections.OpponentsTurn));
            // Challenges is filled from invitations alone, through the named argument.
            _sections[Sections.Challenges].Update(invitations: gameInfos.Invitations?.Where(x => GameSection.GetGameState(x) == Sections.Challenges));
            _sections[Sections.Games].Update(gameInfos.Games?.Where(x => GameSection.GetGameState(x) == Sections.Games));

            // Only results of type GameInfosWithStat carry friends and a saved game; for plain
            // GameInfos the Invitations and StoredGames sections keep their previous content.
            var gameInfosWithStat = gameInfos as GameInfosWithStat;
            if (gameInfosWithStat != null)
            {
                AddFriends(gameInfosWithStat.Friends);

                // The single saved game is passed as a one-element sequence.
                Games[Sections.StoredGames].Update(new []{gameInfosWithStat.SavedGame});
            }
            
            // Cleared before UpdatingCompleted is raised, while AddFriends may still be awaiting
            // friends, so FriendsUpdatingCompleted can arrive later.
            _updatingGames = false;
            timer.Stop();
            UpdatingCompleted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// When no friends are passed they are fetched from the game manager; if that also yields
        /// null, the method returns without raising FriendsUpdatingCompleted. Being async void, the
        /// caller cannot await it.
        /// </summary>
        async void AddFriends(WordHubFriends friends)
        {
            var timer = Stopwatch.StartNew();
            timer.Start();
            friends = friends ?? await Core.Infrastructure.GameManager.GetFriends();
            if (friends == null)
            {
                return;
            }

            DeviceHelper.RunOnUiThread(() =>
            {
                // Only friends outside the Wsn network who are not invited and have neither active
                // games nor only waiting games are offered for invitation.
                Games[Sections.Invitations]
                    .Update(friends:
                        friends.Where(x =>
                                x.Player.SocialNetwork != SocialNetworks.Wsn && !x.Player.IsInvited &&
                                !x.Player.HasActiveGames &&
                                !x.Player.HasOnlyWaitingGames));
                timer.Stop();
                FriendsUpdatingCompleted?.Invoke(this, EventArgs.Empty);
            });
        }

        public void OnNewGameClicked()
        {
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().Show<NewGameMenuViewModel>(null);
        }

        /// <summary>
        /// The returned task ends when the manager's update does; the data itself arrives through
        /// the GamesUpdated event.
        /// </summary>
        public Task OnRefresh()
        {
            return _gameManager.UpdateGames();
        }

        /// <summary>
        /// Language in effect at the last forced reload; it starts null, so the first appearance
        /// with a set language reloads.
        /// </summary>
        private string _lang;

        public override async void ViewWillAppear()
        {
            base.ViewWillAppear();
            // A preferred-language change message reloads every section.
            Subscribe<PrefferedLangChangedMessage>(_ => { Update(); });

            // The refresh is awaited before the language check, so the reload follows the newly
            // fetched games.
            await OnRefresh();
            if (_lang != AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang)
            {
                Update();
            }
        }

        private void Update()
        {
            // Recorded before the reload so the next ViewWillAppear skips it while the language is
            // unchanged.
            _lang = AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang;

            DeviceHelper.RunOnUiThread(() =>
            {
                foreach (var section in _sections)
                {
                    section.Value.ForceReload();
                }
            });
        }

        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();
        }

        /// <summary>
        /// Read from the MyTurn section's count each time it is accessed.
        /// </summary>
        public int Badge => _sections[Sections.MyTurn].Count;
    }
}
