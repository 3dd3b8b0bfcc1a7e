/*
 * Keeps an observable list of button view models for previously played players and rebuilds it at
 * most once a minute. Update rebuilds the list through UpdateList, then raises LoadingCompleted
 * and records the time. Each button's ObjectChanged is hooked so that a change puts the item back
 * into its own slot. When several players share an icon, only the first of them shows it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static Gardaria.Core.Infrastructure;
using Gardaria.WordHub;
using Gardaria.WordHub.ViewModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using System.Collections.ObjectModel;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Screens
{
    public class PlayerListViewModel : BaseNavigatingViewModel, INotifyLoadingCompleted
    {
        private readonly WordHubGameFlow _gameFlow;
        /// <summary>
        /// Starting far in the past makes the first Update always load.
        /// </summary>
        private DateTime _lastUpdateDateTime = new DateTime(2000, 1, 1);

        public event EventHandler LoadingCompleted;

        public PlayerListViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
            Players = new ObservableCollection<IButton>();
        }

        public ObservableCollection<IButton> Players { get; private set; }

        public async void Update()
        {
            // For example, if the last load finished 30 seconds ago, TotalMinutes is 0.5 and
            // nothing is reloaded. The timestamp is set only when loading completes.
            if ((DateTime.UtcNow - _lastUpdateDateTime).TotalMinutes < 1)
                return;

            await UpdateList(Players);
            OnLoadingCompleted();
        }

        private async Task UpdateList(IList<IButton> players, string searchText = null)
        {
            // Handlers are detached before Clear so that removed buttons stop calling back into
            // this list.
            foreach (IButton vm in players)
            {
                if (vm is INotifyObjectChanged)
                    (vm as INotifyObjectChanged).ObjectChanged -= vm_ObjectChanged;
            }
            players.Clear();

            var iconSet = new HashSet<string>();

            IEnumerable<Connect.Responses.PlayerInfo> previousPlayers;

            // A non-null searchText skips the fetch and leaves the list empty; Update never passes
            // one.
            if (searchText == null)
                previousPlayers = await Core.Infrastructure.GameManager.GetPreviousPlayers();
            else
                previousPlayers = new List<Connect.Responses.PlayerInfo>();

            if (previousPlayers != null)
            {
                foreach (var playerInfo in previousPlayers)
                {
                    IButton vm = MenuButtonViewModel.CreateButtonViewModel(playerInfo);
                    if (vm is INotifyObjectChanged)
                        (vm as INotifyObjectChanged).ObjectChanged += vm_ObjectChanged;

                    players.Add(vm);

                    // HashSet.Add returns false for an icon already seen. For icons A, B, A, the
                    // third button gets ShowIcon false, and a button with a null icon always
                    // shows.
                    if (vm.Icon != null && !iconSet.Add(vm.Icon))
                        vm.ShowIcon = false;
                    else
                        vm.ShowIcon = true;
                }
            }
            else
                TinyIoCContainer.Messenger.PublishAsync(new Core.Messages.ErrorMessage(this));
        }

        private void vm_ObjectChanged(object sender, EventArgs e)
        {
            // IndexOf gives -1 when the sender is not in the list or is not a MenuButtonViewModel.
            // Assigning the same item back raises a replace notification so that bound views
            // redraw it.
            var index = Players.IndexOf(sender as MenuButtonViewModel);
            if (index >= 0 && index < Players.Count)
                Players[index] = sender as MenuButtonViewModel;
        }

        private void OnLoadingCompleted()
        {
            _lastUpdateDateTime = DateTime.UtcNow;
            var handler = LoadingCompleted;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
