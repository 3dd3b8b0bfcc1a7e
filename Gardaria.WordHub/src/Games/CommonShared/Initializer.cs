/*
 * Wires the app's dependency container at startup. The Android entry point maps abstract services
 * to Android and Google Play implementations, then a shared step registers game services, creates
 * the message-driven services early, sets the app name, gives BaseConnect a user agent callback
 * and registers view models. The view models are registered as singletons, so each screen and
 * dialog keeps one instance for the app's lifetime, and Resolve returns that same object every
 * time.
 */
using Android.Content;
using Gardaria.Common.Devices.Storage;
using Gardaria.Common.Storage;
using Gardaria.Connect;
using Gardaria.Core;
using Gardaria.Core.Purchases;
using Gardaria.Games.Google;
using Gardaria.Games.Shared;
using Gardaria.Games.ViewModel;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.Connect.Connect;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub;
using Gardaria.WordHub.ViewModel;
using System;
using System.Reflection;
using TinyIoC;

namespace Gardaria.Games.CommonShared
{
    public static class Initializer
    {
        const string APP_NAME = "WordHub";

        /// <summary>
        /// Registers the platform half first and ends by calling CommonInitialization, so every
        /// registration is in place when this returns.
        /// </summary>
        public static void AndroidInitialization(Context applicationContext)
        {
            TinyIoCContainer.Current.Register<AppEnvironment, GardariaAndroidEnvironment>();
            TinyIoCContainer.Current.Register<Sharer, AndroidSharer>();
            TinyIoCContainer.Current.Register<AuthorizationManager, AndroidAuthorizationManager>();
            TinyIoCContainer.Current.Register<AssetManager, AssetManagerPlatforms>();
            TinyIoCContainer.Current.Register<Commons.Storage.SimpleStorage, DroidSimpleStorage>();

            TinyIoCContainer.Current.Register<IInAppPurchases, GooglePlayInAppPurchases>();

            CommonInitialization();
        }

        static void CommonInitialization()
        {
            TinyIoCContainer.Current.Register<Gaming>();
            TinyIoCContainer.Current.Register<WordHubGaming>();
            // Registers the existing GameManager and a newly built WordHubGameFlow as instances,
            // so later Resolve calls for these types return those exact objects, which the dialogs
            // rely on for WordHubGameFlow.
            TinyIoCContainer.Current.Register(Core.Infrastructure.GameManager);
            TinyIoCContainer.Current.Register(new WordHubGameFlow());
            TinyIoCContainer.Current.Register<InAppStore>().AsSingleton();
            // The sharer and the store act on messages (share and purchase requests), so they are
            // created now rather than on first use, which could come after the first request.
            _ = Core.Infrastructure.Sharer;
            _ = InAppStore.Current;

            AppEnvironment.Current.AppName = APP_NAME;
            // Passes GetUserAgent as a delegate rather than its result, so BaseConnect calls it
            // when it needs the value; AppName is already set at that point.
            BaseConnect.Initialize(AppEnvironment.Current.GetUserAgent);

            RegisterViewModels();
        }

        static void RegisterViewModels()
        {
            var container = TinyIoCContainer.Current;

            container.Register<NavbarViewModel>().AsSingleton();
            // Two named registrations of the same type: each name resolves to its own singleton,
            // so the current and opponent players never share an instance.
            container.Register<PlayerViewModel>("CurrentPlayer").AsSingleton();
            container.Register<PlayerViewModel>("OpponentPlayer").AsSingleton();
            container.Register<UserInterfaceViewModel>().AsSingleton();

            container.Register<SettingsDialogViewModel>().AsSingleton();

            container.Register<ChallengesViewModel>().AsSingleton();

            //game navigation
            RegisterNavigatingViewModel<LoginTfdViewModel>();
            RegisterNavigatingViewModel<GameInfoViewModel>();
            RegisterNavigatingViewModel<RoundInfoViewModel>();
            RegisterNavigatingViewModel<WordHubGameRoundViewModel>();
            RegisterNavigatingViewModel<GameListViewModel>();
            RegisterNavigatingViewModel<GameMenuViewModel>();
            RegisterNavigatingViewModel<MainMenuViewModel>();
            RegisterNavigatingViewModel<NewGameMenuViewModel>();
            RegisterNavigatingViewModel<RecommendedAppsViewModel>();
            RegisterNavigatingViewModel<StoreViewModel>();
            RegisterNavigatingViewModel<LeaderboardViewModel>();
            RegisterNavigatingViewModel<PlayerListViewModel>();
            RegisterNavigatingViewModel<PlayerStatisticsViewModel>();
            RegisterNavigatingViewModel<LevelsViewModel>();
        }

        /// <summary>
        /// The constraint limits this to BaseNavigatingViewModel subclasses; as singletons they
        /// outlive navigation, and their message subscriptions are dropped in ViewDidDisappear
        /// rather than by recreating the view model.
        /// </summary>
        static void RegisterNavigatingViewModel<TViewModel>() where TViewModel : BaseNavigatingViewModel
        {
            TinyIoCContainer.Current.Register<TViewModel>().AsSingleton();
        }

        static bool RegistrationPredicate(Type type)
        {
            var isIView = typeof(IView<>).IsAssignableFrom(type);
            if (type.ToString().Contains("LoginMenu"))
                System.Diagnostics.Debugger.Break();
            if (isIView)
                return true;

            return false;
        }
    }
}
