/*
 * Drives the navigation bar from the game flow. When the current screen or the selected game
 * changes, it works out the title, colour, image and which buttons and status bar to show.
 * UpdateNavbar computes the new state in locals and then assigns the properties, whose setters
 * raise PropertyChanged only when a value really changes. The previous screen is kept so that a
 * round summary reached from a game round can offer Done instead of Settings. The coin count comes
 * from player data on each update and from CoinsChangedMessage, and the click handlers forward to
 * the game flow.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using Gardaria.Games.ViewModel;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using System;
using System.ComponentModel;
using TinyIoC;

namespace Gardaria.Games.WordHub.ViewModel
{
    public class NavbarViewModel : BaseViewModel
    {
        private readonly WordHubGameFlow _gameFlow;
        private Color _foreground;
        private string _title;
        private bool _isLogoVisible;
        private bool _isSettingsButtonVisible;
        private bool _isBackButtonVisible;
        private bool _isGameCentreButtonVisible;
        private Drawable _imageSource;
        private bool _isStatusbarVisible;
        private GameViewModel _lastGameViewModel;
        private bool _isDoneButtonVisible;
        /// <summary>
        /// The screen the bar was last updated for. Only the RoundInfoViewModel branch of
        /// UpdateNavbar reads it.
        /// </summary>
        private BaseNavigatingViewModel _lastViewModel;
        private bool _isCoinsVisible;
        private int _coins;

        public NavbarViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
            _gameFlow.PropertyChanged += GameFlow_PropertyChanged;
            // Fills the bar from the flow's present state at once, so it is right before any
            // change arrives.
            UpdateNavbar(_gameFlow.CurrentViewModel, _gameFlow.SelectedGame);

            TinyIoCContainer.Messenger.Subscribe<CoinsChangedMessage>(CoinsReceived);
        }

        public void SettingsButton_Clicked()
        {
            _gameFlow.ShowDialog<SettingsDialogViewModel>();
        }

        public void BackButton_Clicked()
        {
            _gameFlow.OnBackPressed();
        }

        public void DoneButton_Clicked()
        {
            // Goes to the selected game's info screen when a game is selected, otherwise to the
            // menu.
            if (_gameFlow.SelectedGame != null)
            {
                _gameFlow.ShowGameInfo(_gameFlow.SelectedGame);
            }
            else
            {
                _gameFlow.ShowMenu();
            }
        }

        public void CoinsButton_Clicked()
        {
            // The coins dialog needs a logged-in player; without one an error message is shown
            // instead.
            if (Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo != null) {
                _gameFlow.ShowDialog<CoinsDialogViewModel>();
            } else {
                MessageManager.ShowError(this, GardariaResources.Current.GetString("coins_login_required"));
            }
        }


        private void GameFlow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two property names update the bar; a SelectedGame change also calls
            // OnObjectChanged.
            if (e.PropertyName == "CurrentViewModel" || e.PropertyName == "SelectedGame")
            {
                UpdateNavbar(_gameFlow.CurrentViewModel, _gameFlow.SelectedGame);

                if (e.PropertyName == "SelectedGame")
                {
                    OnObjectChanged("GameFlow_PropertyChanged");
                }
            }
        }

        /// <summary>
        /// Starts from the defaults: navbar colour, no title, the logo image, Settings and status
        /// bar shown, Done hidden. The screen type then overrides them, and screen types not listed
        /// keep the defaults.
        /// </summary>
        private void UpdateNavbar(BaseNavigatingViewModel viewModel, GameViewModel gameViewModel)
        {
            string title = null;
            Color foreground = GardariaResources.Colors.NavbarForeground;
            bool showSettings = true;
            bool showDone = false;
            Drawable imageSource = GardariaResources.Current.GetImageSource(GardariaResources.Images.NavbarLogo);
            bool showStatusbar = true;

            if (viewModel is GameInfoViewModel)
            {
                if (gameViewModel?.GameInfo == null)
                {
                    // Without game data this returns before any property or _lastViewModel is set,
                    // so the bar keeps what it showed before.
                    return;
                }

                if (gameViewModel.GameInfo.IsCompleted)
                {
                    // The win check runs before the draw check.
                    if (gameViewModel.GameInfo.WinnerId == Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo.Id)
                    {
                        foreground = GardariaResources.Colors.NavbarForegroundWin;
                        title = GardariaResources.Current.GetString("game_you_won");
                    }
                    else if (gameViewModel.GameInfo.WinnerId == 0) //draw
                    {
                        foreground = GardariaResources.Colors.NavbarForegroundDraw;
                        title = GardariaResources.Current.GetString("game_draw");
                    }
                    else
                    {
                        foreground = GardariaResources.Colors.NavbarForegroundLost;
                        title = GardariaResources.Current.GetString("game_you_lost");
                    }
                }
                else if (gameViewModel.GameInfo.NextRoundAvailable)
                {
                    title = GameViewModel.GetGameStatusText(gameViewModel.GameInfo, Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo.Id);
                }
                else
                {
                    title = GardariaResources.Current.GetString("game_round_opponent_turn_short");
                }
            }
            else if (viewModel is WordHubGameRoundViewModel)
            {
                showStatusbar = false;
                title = null;
                imageSource = null;
            }
            else if (viewModel is RoundInfoViewModel)
            {
                if ((viewModel as RoundInfoViewModel).IsGameOver)
                {
                    title = GardariaResources.Current.GetString("game_over");
                }
                else
                {
                    title = GardariaResources.Current.GetString("game_round_over");
                }

                // Done replaces Settings only when the round summary follows straight after a game
                // round, which is why _lastViewModel is recorded at the end of every update.
                if (_lastViewModel is WordHubGameRoundViewModel)
                {
                    showSettings = false;
                    showDone = true;
                }
            }
            else if (viewModel is PlayerStatisticsViewModel)
            {
                title = GardariaResources.Current.GetString("menu_statistics");
            }
            else if (viewModel is GameListViewModel)
            {
                title = GardariaResources.Current.GetString("menu_completedgames");
            }
            else if (viewModel is PlayerAchievementsViewModel)
            {
                title = GardariaResources.Current.GetString("menu_achievements");
            }
            else if (viewModel is LeaderboardViewModel)
            {
                title = GardariaResources.Current.GetString("menu_ranking");
            }
            else if (viewModel is RecommendedAppsViewModel)
            {
                title = GardariaResources.Current.GetString("recommendedApp_Title");
                foreground = GardariaResources.Colors.NavbarForegroundDraw;
                showSettings = false;
            }
            else if (viewModel is StoreViewModel)
            {
                showSettings = false;
                imageSource = GardariaResources.Current.GetImageSource(GardariaResources.Images.NavbarStore);
            }
            else if (viewModel is WebViewerViewModel)
            {
                showSettings = false;
            }

            Foreground = foreground;
            Title = title;
            // The image shows only when the title is null, empty or whitespace, so any visible
            // title hides it.
            ImageSource = string.IsNullOrWhiteSpace(Title) ? imageSource : null;
            // Back shows on every screen except the two menus.
            IsBackButtonVisible = !(viewModel is GameMenuViewModel) && !(viewModel is MainMenuViewModel);
            IsSettingsButtonVisible = showSettings;
            IsDoneButtonVisible = showDone;
            IsStatusbarVisible = showStatusbar;
            // Coins are re-read on every update; SetCoins raises Coins only when the number
            // differs.
            SetCoins(AppEnvironment.PlayerData.Coins);
            _lastViewModel = viewModel;
        }

        private void CoinsReceived(CoinsChangedMessage message) {
            // The message carries the new coin count. OnObjectChanged is called even when SetCoins
            // found no change.
            SetCoins(message.Content);
            OnObjectChanged("CoinsReceived");
        }

        private void SetCoins(int coins) {
            if (_coins == coins) {
                return;
            }

            _coins = coins;
            OnPropertyChanged("Coins");
        }

        public string Coins {
            get {
                // A negative count reads "?". Example: -1 shows "?" and 0 shows "0".
                return _coins >= 0 ? _coins.ToString() : "?";
            }
        }

        public Color Foreground
        {
            get
            {
                return _foreground;
            }

            set
            {
                // Color is a struct, so this compares colour values; setting the same colour
                // raises nothing.
                if (_foreground == value)
                {
                    return;
                }
                _foreground = value;
                OnPropertyChanged("Foreground");
            }
        }

        public bool IsBackButtonVisible
        {
            get { return _isBackButtonVisible; }
            set
            {
                if (_isBackButtonVisible == value)
                {
                    return;
                }

                _isBackButtonVisible = value;
                OnPropertyChanged("IsBackButtonVisible");
            }
        }

        public bool IsSettingsButtonVisible
        {
            get { return _isSettingsButtonVisible; }
            set
            {
                if (_isSettingsButtonVisible == value)
                {
                    return;
                }

                _isSettingsButtonVisible = value;
                OnPropertyChanged("IsSettingsButtonVisible");
            }
        }

        public bool IsDoneButtonVisible
        {
            get { return _isDoneButtonVisible; }
            set
            {
                if (_isDoneButtonVisible == value)
                {
                    return;
                }

                _isDoneButtonVisible = value;
                OnPropertyChanged("IsDoneButtonVisible");
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value)
                {
                    return;
                }

                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public Drawable ImageSource
        {
            get { return _imageSource; }
            set
            {
                // The casts to object make this a reference comparison, so a different Drawable
                // instance counts as a change even if it shows the same picture.
                if ((object)_imageSource == (object)value)
                {
                    return;
                }

                _imageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public bool IsStatusbarVisible
        {
            get { return _isStatusbarVisible; }
            set
            {
                if (_isStatusbarVisible == value)
                {
                    return;
                }
                _isStatusbarVisible = value;
                OnPropertyChanged("IsStatusbarVisible");
            }
        }
    }
}
