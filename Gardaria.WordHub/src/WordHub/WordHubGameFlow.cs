/*
 * Drives the game's screens and rounds around one view manager. The constructor ties
 * CurrentViewModel to every view the manager shows and subscribes to messenger messages, so
 * sign-in, sign-out, sharing and error outcomes come back as screens or messages. Screens open
 * through Show<T>, which refreshes the shared CurrentPlayer view model and lets the caller set up
 * the view model before the view appears. Online play runs StartOnline, then PlayOnline, then the
 * round screen, then OnRoundOver. Offline play runs PlayOffline, then the round screen, then
 * OnRoundOver, and a null SelectedGame is what marks a round as offline. Network calls raise
 * ViewManager.IsLoading around their await, and most results reached after an await go to the UI
 * thread through RunOnUiThread.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Gardaria.Common.Enums;
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Core.Messages;
using Gardaria.Core.PushNotifications;
using Gardaria.Games;
using Gardaria.Games.ViewModel;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;

namespace Gardaria.WordHub
{
    /// <summary>
    /// The game's controller: it moves between the screens, signs the player in and out, starts
    /// online and offline rounds and reports their end, and turns errors into messages.
    /// </summary>
    public class WordHubGameFlow : INotifyPropertyChanged
    {
        private BaseNavigatingViewModel _currentViewModel;
        private GameViewModel _selectedGame;
        private GameRoundItemViewModel _selectedRound;
        /// <summary>
        /// The level picked by the last PlayOffline. OnRoundOver credits a finished offline round
        /// to this level, so it has to hold between the two calls.
        /// </summary>
        private int _offlineLevel;
        /// <summary>
        /// Told about completed online games and finished offline games in OnRoundOver.
        /// </summary>
        private readonly Gardaria.Games.WordHub.RateUsReminder _rateUsReminder = new Gardaria.Games.WordHub.RateUsReminder();

        public WordHubGameFlow()
        {
            ViewManager = new WordHubViewManager();
            // Views shown through ShowLastView update CurrentViewModel too. A null view, or one
            // without a view model, sets it to null, which makes PlayingRound false.
            ViewManager.ViewShow += (sender, args) => CurrentViewModel = args.View?.ViewModel;
            TinyIoCContainer.Messenger.Subscribe<ErrorMessage>(OnError);
            TinyIoCContainer.Messenger.Subscribe<SignInCompletedMessage>(OnSignInCompleted);
            // Every sign-out lands on the login menu, posted to the UI thread.
            TinyIoCContainer.Messenger.Subscribe<SignOutCompletedMessage>(message => RunOnUiThread(() => Show<MainMenuViewModel>()));
            TinyIoCContainer.Messenger.Subscribe<ShareCompletedMessage>(OnShareCompleted);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when Back is pressed during a round; the round decides whether to quit.
        /// </summary>
        public event EventHandler BackButtonPressed;

        public WordHubViewManager ViewManager { get; }

        /// <summary>
        /// PropertyChanged is raised on every set, even when the value is the same.
        /// </summary>
        public BaseNavigatingViewModel CurrentViewModel
        {
            get { return _currentViewModel; }
            private set { _currentViewModel = value; OnPropertyChanged(); }
        }

        public GameViewModel SelectedGame
        {
            get { return _selectedGame; }
            private set { _selectedGame = value; OnPropertyChanged(); }
        }

        public GameRoundItemViewModel SelectedRound
        {
            get { return _selectedRound; }
            set { _selectedRound = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Recomputed from CurrentViewModel on each read. Back handling, incoming calls and
        /// notification messages all branch on it.
        /// </summary>
        public bool PlayingRound => CurrentViewModel is WordHubGameRoundViewModel;

        public bool IsPro => AppEnvironment.PlayerData.IsPro;

        #region Navigation

        /// <summary>
        /// A stored player's session is restored first; the signed-in player starts on the games
        /// list, anyone else on the login menu.
        /// </summary>
        public async void StartFlow()
        {
            // The viewer is initialised before anything is shown or restored.
            ViewManager.InitializeViewer();
            var player = Infrastructure.AuthorizationManager.CurrentPlayerInfo;
            // The restore is awaited so the menu appears only after it ends. A restored sign-in
            // shows no screen of its own (see OnSignInCompleted); ShowMenu here is what shows the
            // games list.
            if (player != null)
                await Infrastructure.AuthorizationManager.RestoreActiveSession(player);
            ShowMenu();
        }

        public void Show<T>(Action<T> init = null) where T : BaseNavigatingViewModel
        {
            var view = ViewManager.GetView<T>();
            // With no view for T, nothing happens at all: the player view model is not refreshed
            // and init is not called.
            if (view == null)
                return;
            // The shared player view model named CurrentPlayer gets the current player on every
            // navigation. It is null when no one is signed in.
            TinyIoCContainer.Current.Resolve<PlayerViewModel>("CurrentPlayer").PlayerInfo = Infrastructure.AuthorizationManager.CurrentPlayerInfo;
            // init runs before ShowView, so the view model is set up before its view appears.
            init?.Invoke(view.ViewModel);
            ViewManager.ShowView(view);
        }

        public T ShowDialog<T>() where T : BaseDialogViewModel
        {
            return ViewManager.ShowDialog(ViewManager.GetDialog<T>());
        }

        public void ShowMenu()
        {
            if (Infrastructure.AuthorizationManager.CurrentPlayerInfo == null)
                Show<MainMenuViewModel>();
            else
                Show<GameMenuViewModel>();
        }

        public void ShowGameInfo(GameViewModel game)
        {
            SelectedGame = game;
            Show<GameInfoViewModel>();
        }

        public void ShowRoundInfo(GameRoundItemViewModel round)
        {
            SelectedRound = round;
            Show<RoundInfoViewModel>();
        }

        public void ShowPlayerStatistics()
        {
            // With no player signed in, the overload below shows nothing.
            ShowPlayerStatistics(Infrastructure.AuthorizationManager.CurrentPlayerInfo);
        }

        public void ShowPlayerStatistics(PlayerInfo playerInfo)
        {
            if (playerInfo != null)
                Show<PlayerStatisticsViewModel>(vm => vm.PlayerInfo = playerInfo);
        }

        public void ShowProfile()
        {
            Show<PlayerAchievementsViewModel>();
        }

        public void ShowForgotPassword(string email)
        {
            Show<WebViewerViewModel>(vm => vm.LoadUrl(GardariaResources.Current.GetString("forgot_password_url", Uri.EscapeDataString(email ?? "")), openLinks: true));
        }

        public void ShowErrorAndBack()
        {
            OnMessage(GardariaResources.Current.GetString("error_no_internet"));
            // During a round this only raises BackButtonPressed, so the round stays on screen
            // behind the message.
            OnBackPressed();
        }

        /// <summary>
        /// Goes to the previous screen; true when there is none, so the platform may close the app.
        /// A round is left only through its own quit question.
        /// </summary>
        public bool OnBackPressed()
        {
            // A round never leaves directly. Subscribers to BackButtonPressed decide, and false
            // keeps the platform from handling Back.
            if (PlayingRound)
            {
                BackButtonPressed?.Invoke(this, EventArgs.Empty);
                return false;
            }
            // With no earlier view, true lets the platform take Back (for example, close the app).
            if (ViewManager.LastView == null)
                return true;
            ViewManager.ShowLastView();
            return false;
        }

        #endregion

        #region Account

        public void SignIn(SocialNetworks socialNetwork)
        {
            Infrastructure.AuthorizationManager.SignIn(socialNetwork);
        }

        public Task<bool> SignIn(string email, string password)
        {
            return Infrastructure.AuthorizationManager.SignIn(email, password);
        }

        public Task<bool> RegisterAsync(string name, string email, string password)
        {
            return Infrastructure.AuthorizationManager.RegisterAsync(name, email, password);
        }

        private void OnSignInCompleted(SignInCompletedMessage message)
        {
            var status = message.Content;
            // A restored session shows nothing here, because StartFlow shows the menu itself. A
            // fresh sign-in opens the games list on the UI thread.
            if (status.Success)
            {
                if (!status.Restored)
                    RunOnUiThread(() => Show<GameMenuViewModel>());
            }
            else if (status.NoInternet)
                OnMessage(GardariaResources.Current.GetString("error_no_internet"));
            else if (!string.IsNullOrWhiteSpace(status.Error))
                OnMessage(status.Error);
        }

        #endregion

        #region Play

        /// <summary>
        /// Plays the next round of the game when it is the player's turn, otherwise shows the game.
        /// </summary>
        public async void PlayOnline(GameViewModel game)
        {
            SelectedGame = game;
            // A null game or one not ready for the player's turn goes to the info screen instead
            // of starting a round.
            if (game?.GameInfo == null || !game.GameInfo.NextRoundAvailable)
            {
                ShowGameInfo(game);
                return;
            }
            ViewManager.IsLoading = true;
            var round = await Infrastructure.GameManager.StartNewRound(game.GameInfo.Id);
            ViewManager.IsLoading = false;
            // A missing or empty seed counts as a failure like an error response. Without an error
            // message, the no-internet text is shown.
            if (round == null || round.IsError || round.Seed == null || round.Seed.Length == 0)
            {
                OnMessage(round?.ErrorMessage ?? GardariaResources.Current.GetString("error_no_internet"));
                return;
            }
            // The game is refreshed from the round's answer before the round screen opens.
            game.SetGameInfo(round.GameInfo);
            var seed = SeedWord.Create(round.Seed);
            // Online rounds are always timed and carry the player's round number from the server.
            Show<WordHubGameRoundViewModel>(vm => vm.Initialize(seed, false, true, round.GameInfo.Lang, round.GameInfo.MyRoundNumber));
        }

        /// <summary>
        /// Plays a word of the archive at the player's position in the level, the current level
        /// unless one is given. An untimed game left unfinished is resumed first.
        /// </summary>
        public async void PlayOffline(bool untimed, int? level = null)
        {
            // A null SelectedGame is what tells OnRoundOver that the round is offline.
            SelectedGame = null;
            var language = AppEnvironment.PlayerData.CurrentLanguage;
            var lang = language.PrefferedGameLang;
            _offlineLevel = level ?? language.CurrentLevel;
            ViewManager.IsLoading = true;
            SeedWord seed = null;
            RoundResult saved = null;
            // Only an untimed game can be resumed. Its saved result is fetched only when a stored
            // seed exists for the language.
            if (untimed)
            {
                seed = Infrastructure.Storage.Get<SeedWord>(StorageKeys.SeedWord(lang));
                if (seed != null)
                    saved = await Infrastructure.GameManager.GetOfflineGame(true, lang);
            }
            if (seed == null)
            {
                // Levels are numbered from 1 but stored from index 0, so level 3 reads Levels[2].
                // The player's position is the number of words already played there, and a missing
                // level entry gives position 0.
                var position = language.Levels[_offlineLevel - 1]?.TotalPlayed ?? 0;
                seed = await Infrastructure.WordArchive.CheckSeedWord(await Infrastructure.WordArchive.GetOfflineWord(lang, _offlineLevel, position), lang);
            }
            ViewManager.IsLoading = false;
            // A seed without answers is reported with the same no-internet message as a missing
            // seed.
            if (seed == null || !seed.HasAnswers)
            {
                OnMessage(GardariaResources.Current.GetString("error_no_internet"));
                return;
            }
            // Offline rounds pass round number 0 and may pass a null saved result, which starts a
            // fresh game.
            Show<WordHubGameRoundViewModel>(vm => vm.Initialize(seed, untimed, false, lang, 0, saved));
        }

        public void StartRandom()
        {
            // A null opponent asks the server for a random game.
            StartOnline(null, AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang);
        }

        public void StartOnline(int opponentId, string lang)
        {
            // The cast selects the private int? overload. Without it, this method would call
            // itself.
            StartOnline((int?)opponentId, lang);
        }

        private async void StartOnline(int? opponentId, string lang)
        {
            ViewManager.IsLoading = true;
            // A null lang falls back to the player's preferred game language.
            var game = await Infrastructure.GameManager.StartNewGame(opponentId, lang ?? AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang);
            ViewManager.IsLoading = false;
            if (game == null || game.IsError || game.GameInfo == null)
            {
                OnMessage(game?.ErrorMessage ?? GardariaResources.Current.GetString("error_no_internet"));
                return;
            }
            // The server may return updated player data along with the new game.
            if (game.Player != null)
                Infrastructure.AuthorizationManager.Update(game.Player);
            var viewModel = new GameViewModel(Infrastructure.GameManager);
            viewModel.SetGameInfo(game.GameInfo);
            // PlayOnline starts the first round if it is the player's turn, and otherwise shows
            // the game's info.
            PlayOnline(viewModel);
        }

        /// <summary>
        /// Invites a player in the game language, or lets the player choose the language when the
        /// opponent prefers another one.
        /// </summary>
        public async Task<bool> OnInvitePlayer(PlayerInfo playerInfo)
        {
            var lang = AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang;
            // When the language dialog opens, true means the request was handled; the invitation
            // itself is sent from the dialog.
            if (AppEnvironment.PlayerData.ShowLang(playerInfo.PreferredGameLang))
            {
                var dialog = ViewManager.GetDialog<ChallengeLanguageDialogViewModel>();
                dialog.ViewModel.SetOpponent(playerInfo);
                dialog.Show();
                return true;
            }
            // A failed invitation returns false and shows no message.
            if (!await Infrastructure.GameManager.Invite(playerInfo, lang))
                return false;
            OnMessage(GardariaResources.Current.GetString("invitation_sent"));
            return true;
        }

        /// <summary>
        /// A friend who plays is invited to a game; one known only from a social network gets an
        /// invitation there.
        /// </summary>
        public async Task<bool> OnInvitePlayer(WordHubFriend friend)
        {
            // Only a friend with a positive player id counts as a player of the game.
            if (friend.Player != null && friend.Player.Id > 0)
                return await OnInvitePlayer(friend.Player);
            // The social invitation's outcome comes back as a ShareCompletedMessage, handled by
            // OnShareCompleted.
            TinyIoCContainer.Messenger.Invite(this, friend.GetSocialNetwork(), friend);
            return true;
        }

        /// <summary>
        /// Online rounds go to the server, finished offline rounds count for the level; then the
        /// round's answers show, the navbar's Done leads on to the game (or the menu), and the
        /// round's score is added to the player's points.
        /// </summary>
        public async void OnRoundOver(RoundResult result, SeedWord seed, bool untimed, bool finished)
        {
            if (SelectedGame != null)
            {
                ViewManager.IsLoading = true;
                // Example of a failed send: the no-internet message shows, the game is not
                // fetched, the reminder is skipped, and the game's info screen opens. The round's
                // score is then never added to the player's points.
                var sent = await Infrastructure.GameManager.RoundOver(SelectedGame.Id, result);
                ViewManager.IsLoading = false;
                if (!sent)
                    OnMessage(GardariaResources.Current.GetString("error_no_internet"));
                // A game that this round completed counts for the rate-us reminder.
                var gameInfo = sent ? await Infrastructure.GameManager.GetGame(SelectedGame.Id) : null;
                if (gameInfo != null && gameInfo.IsCompleted)
                    _rateUsReminder.GameOver(gameInfo.WinnerId == Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Id, false);
                if (!sent)
                {
                    RunOnUiThread(() => ShowGameInfo(SelectedGame));
                    return;
                }
            }
            else if (!finished)
            {
                // An offline round left unfinished records nothing and adds no points.
                RunOnUiThread(ShowMenu);
                return;
            }
            else
            {
                // Records the words found against the seed's answer count at the level stored by
                // PlayOffline.
                AppEnvironment.PlayerData.AddPlayedGame(untimed, result.FoundWords.Count, seed.Answers.Length, _offlineLevel);
                // A finished offline game counts as won for the rate-us reminder.
                _rateUsReminder.GameOver(true, true);
            }
            var round = new GameRoundItemViewModel(GardariaResources.Current.GetString("game_round_over")) { Seed = seed.Word, TotalWords = seed.Answers.Length, Lang = result.Lang };
            // The opponent's result for round N is read from Rounds at index N-1. Offline,
            // SelectedGame is null, so there is no opponent result, the round counts as completed
            // and there is no game id.
            round.Update(result, SelectedGame?.Rounds?.ElementAtOrDefault(result.RoundNumber - 1)?.OpponentResult, SelectedGame?.GameInfo?.IsCompleted ?? true, SelectedGame?.Id);
            RunOnUiThread(() => ShowRoundInfo(round));
            // The round's score adds to the player's points (kept aside while offline or without an account).
            await Infrastructure.GameManager.UpdateCurrentPlayer(result.Score);
        }

        /// <summary>
        /// A call pauses the screen; one that comes during a round earns the ReceiveCall achievement.
        /// </summary>
        public void CallReceived()
        {
            // Any active screen is paused, but the achievement is only earned during a round.
            ViewManager.ActiveView?.Pause();
            if (PlayingRound)
                OnAchievement(Achievements.ReceiveCall, true);
        }

        #endregion

        #region Messages and the outside

        public void AskYesNo(string text, string title, Action<bool?> onResult, string yes = null, string no = null)
        {
            var resources = GardariaResources.Current;
            // The null argument sits in the middle between the no button and the callback. The
            // callback receives a bool?.
            ViewManager.ShowMessage(title, text, yes ?? resources.GetString("dialog_yes"), no ?? resources.GetString("dialog_no"), null, onResult);
        }

        public void OnMessage(string message)
        {
            ViewManager.ShowMessage(message);
        }

        /// <summary>
        /// Adds the achievement to the player; it is announced only when the player did not have it.
        /// </summary>
        public void OnAchievement(Achievements achievement, bool show)
        {
            // Ownership is read before the update, so the announcement depends on the earlier
            // state. A missing player or statistics counts as not owned.
            var had = Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Statistics?.Achievements.HasFlag(achievement) ?? false;
            // Passes a score of 0 together with the achievement.
            Infrastructure.GameManager.UpdateCurrentPlayer(0, achievement);
            if (show && !had)
                OnMessage(GardariaResources.Current.GetString("achievement_unlocked", ResourceHelper.GetNameAndDescription(achievement).Item1));
        }

        public void Sound(Sounds sound)
        {
            // The sound setting is checked on every call, so turning it off takes effect at once.
            if (AppEnvironment.Current.ApplicationSettings.IsSoundOn)
                ViewManager.OnSound(sound);
        }

        public void StopSounds()
        {
            ViewManager.StopSounds();
        }

        public void WordLookup(string word, string lang)
        {
            // When the view manager reports no definition, the player gets a message.
            if (!ViewManager.WordLookup(word))
                OnMessage(GardariaResources.Current.GetString("round_no_definition_message"));
        }

        public void OpenApp(AppEnum app)
        {
            Infrastructure.Sharer.OpenAppInStore(app);
        }

        public void SendFeedback()
        {
            var resources = GardariaResources.Current;
            Infrastructure.Sharer.SendEmail(resources.GetString("feedback_email"), resources.GetString("feedback_subject"), "");
        }

        private void OnError(ErrorMessage message)
        {
            // An error without text is shown as the no-internet message.
            OnMessage(message.Message ?? GardariaResources.Current.GetString("error_no_internet"));
        }

        /// <summary>
        /// A shared post earns coins once per network; an invitation marks the invited friend.
        /// </summary>
        private void OnShareCompleted(ShareCompletedMessage message)
        {
            // Anything but a true result is ignored.
            if (message.Result != true)
                return;
            // An invitation takes priority. Sharing is registered only while a player is signed
            // in.
            if (message.InvitedFriend != null)
                Infrastructure.GameManager.FriendInvited(message.InvitedFriend);
            else if (Infrastructure.AuthorizationManager.CurrentPlayerInfo != null)
                Infrastructure.AuthorizationManager.RegisterSharing(message.SocialNetwork);
        }

        #endregion

        #region Platform

        public void OnResume()
        {
            ViewManager.ActiveView?.Resume();
        }

        public void OnPause()
        {
            ViewManager.ActiveView?.Pause();
        }

        public void OnAdClosed(bool resume)
        {
            // When resume is false, the screen stays paused after the ad.
            if (resume)
                OnResume();
        }

        /// <summary>
        /// A notification the player opened leads to its game; one that arrives while playing is
        /// shown as a message, and the games list is refreshed.
        /// </summary>
        public async void OnNotificationReceived(GameNotification notification, bool opened)
        {
            // The games list is refreshed before anything else, whether or not the notification
            // was opened.
            await Infrastructure.GameManager.UpdateGames();
            if (!opened)
            {
                // While a round is playing, the message is not shown, so it does not interrupt the
                // round.
                if (!PlayingRound && !string.IsNullOrWhiteSpace(notification.Message))
                    OnMessage(notification.Message);
                return;
            }
            // A notification without a positive game id, or one whose game cannot be fetched,
            // leads to the menu.
            var gameInfo = notification.GameId > 0 ? await Infrastructure.GameManager.GetGame(notification.GameId) : null;
            RunOnUiThread(() =>
            {
                if (gameInfo == null)
                {
                    ShowMenu();
                    return;
                }
                var game = new GameViewModel(Infrastructure.GameManager);
                game.SetGameInfo(gameInfo);
                ShowGameInfo(game);
            });
        }

        #endregion

        private static void RunOnUiThread(Action action)
        {
            Gardaria.CommonShared.DeviceHelper.RunOnUiThread(action);
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the calling property's name, so the setters above pass no
            // argument.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
