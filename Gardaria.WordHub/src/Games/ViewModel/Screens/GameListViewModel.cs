/*
 * Fills a list with finished games fetched from the game manager each time the view appears, then
 * raises LoadingCompleted.
 */
using System;
using System.Collections.ObjectModel;
using Gardaria.Connect.Enums;
using Gardaria.WordHub;
using Gardaria.WordHub.ViewModel;
using Gardaria.Core.Messages;

namespace Gardaria.Games.ViewModel.Screens
{
    public class GameListViewModel : BaseNavigatingViewModel, INotifyLoadingCompleted
    {
        private readonly WordHubGameFlow _gameFlow;
        public ObservableCollection<GameViewModel> Games { get; set; }
        

        public GameListViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;

            Games = new ObservableCollection<GameViewModel>();
        }

        public override async void ViewDidAppear()
        {
            // Clearing first means a failed or empty fetch leaves the list empty rather than
            // stale.
            Games.Clear();

            var gameResponse = await Core.Infrastructure.GameManager.GetFinishedGames();

            if (gameResponse?.Games != null)
                foreach (var game in gameResponse.Games)
                {
                    // Entries whose IsCompleted is false are skipped.
                    if (game.IsCompleted)
                    {
                        var gameViewModel = new GameViewModel(Core.Infrastructure.GameManager);
                        gameViewModel.SetGameInfo(game);
                        Games.Add(gameViewModel);
                    }
                }
            // Raised even when nothing was fetched, so listeners can always stop waiting.
            if (LoadingCompleted != null)
                LoadingCompleted(this, EventArgs.Empty);
        }

        public void ClearGames()
        {
            Games.Clear();
        }


        public event EventHandler LoadingCompleted;
    }
}
