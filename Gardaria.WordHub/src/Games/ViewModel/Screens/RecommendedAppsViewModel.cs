/*
 * Offers two recommended dictionary apps, a free one and a pro one, as menu buttons. The
 * constructor builds both buttons once, each with a localized title, an image and an action that
 * asks the game flow to open that app. The buttons are exposed as an observable collection for
 * binding, and the view model keeps no other state.
 */
using System.Collections.ObjectModel;
using Gardaria.Common;
using Gardaria.Common.Enums;
using Gardaria.Connect.Enums;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;

namespace Gardaria.Games.ViewModel.Screens
{
    public class RecommendedAppsViewModel : BaseNavigatingViewModel
    {
        private WordHubGameFlow _gameFlow;
        private readonly ObservableCollection<MenuButtonViewModel> _recommendedApps = new ObservableHashSet<MenuButtonViewModel>();

        public RecommendedAppsViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
            var resources = GardariaResources.Current;
            RecommendedApps.Add(new MenuButtonViewModel(resources.GetString("recommendedApp_tfd"), null, resources.GetImageSource(GardariaResources.Images.TfdFreeApp),
                    true, () => _gameFlow.OpenApp(AppEnum.TouchFreeDictionaryApp)));
            RecommendedApps.Add(new MenuButtonViewModel(resources.GetString("recommendedApp_tfd_pro"), null, resources.GetImageSource(GardariaResources.Images.TfdProApp),
                    true, () => _gameFlow.OpenApp(AppEnum.TouchFreeDictionaryProApp)));
        }

        public ObservableCollection<MenuButtonViewModel> RecommendedApps
        {
            get { return _recommendedApps; }
        }
    }
}
