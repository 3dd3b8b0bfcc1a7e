/*
 * Sets up the Android process. On creation it registers the application as the Context in the
 * shared TinyIoC container, starts analytics, replaces the system typeface families with bundled
 * fonts, listens for phone-call state, prepares notifications, and then runs the shared Android
 * initializer. RegisterViews is a separate static step that maps each view model type to its
 * Android screen or dialog class in the same container, so resolving IView<T> or IDialog<T> gives
 * the matching class. OnCreate does not call it directly.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Gardaria.CommonShared;
using Gardaria.Games.CommonShared;
using Gardaria.WordHub;
using Gardaria.WordHub.Android;
using Gardaria.WordHub.Android.Ads;
using Gardaria.WordHub.Android.Fragments;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Android.PushNotifications;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.Droid.Fragments;
using Gardaria.Games.WordHub.ViewModel;
using TinyIoC;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.Games.WordHub.Droid.Views;
using Gardaria.Core;
using Android.Telephony;
using Android.OS;
using Android.Widget;

namespace Gardaria.App
{
    [Application(Debuggable = false)]
    public class GardariaApplication : Application
    {	
		public GardariaApplication()
		{
		}
		
		/// <summary>
		/// The Xamarin runtime uses this constructor when it must wrap an existing Java object, and
		/// it passes handle ownership on to the base.
		/// </summary>
		protected GardariaApplication(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public override void OnCreate()
		{
			base.OnCreate();

            var container = TinyIoCContainer.Current;
            // The Context registration comes before the remaining steps, so anything they resolve
            // can receive the application context.
            container.Register<Context>(this);
            
            FlurryClient.Current.Init(this);

            // Each call pairs a system family name with a bundled asset font. Serif and sans-serif
            // get the regular file and monospace gets the bold one.
            ViewHelpers.OverrideFont(this, "Serif", "fonts/Comfortaa-Regular.ttf");
            ViewHelpers.OverrideFont(this, "Sans_Serif", "fonts/Comfortaa-Regular.ttf");
            ViewHelpers.OverrideFont(this, "Monospace", "fonts/Comfortaa-Bold.ttf");
            TelephonyManager telephonyManager = (TelephonyManager)GetSystemService(Context.TelephonyService);
            // The listener is created inline and no reference to it is kept, so nothing here
            // unregisters it. Only call-state changes are requested.
            telephonyManager.Listen(new AndroidPhoneStateListener(), PhoneStateListenerFlags.CallState);

            var manager = (NotificationManager)GetSystemService(NotificationService);
            AndroidNotificationManager.Initialize(this, manager);

            // Runs last, after Context, fonts, telephony and notifications are in place.
            Initializer.AndroidInitialization(this);
		}

        public static void RegisterViews()
        {
            var container = TinyIoCContainer.Current;
            // Each line maps a view model to the class shown for it. Registering the same
            // interface again replaces the earlier TinyIoC mapping.
            container.Register<IView<GameMenuViewModel>, GameMenu>();
            container.Register<IView<NewGameMenuViewModel>, NewGameMenuView>();
            container.Register<IView<MainMenuViewModel>, LoginMenu>();
            container.Register<IView<LoginTfdViewModel>, LoginTfd>();
            container.Register<IView<PlayerListViewModel>, PlayerList>();
            container.Register<IView<LeaderboardViewModel>, Leaderboard>();
            container.Register<IView<WordHubGameRoundViewModel>, Game>();
            container.Register<IView<RoundInfoViewModel>, GameRoundInfo>();
            container.Register<IView<GameInfoViewModel>, GameInfo>();
            container.Register<IView<PlayerStatisticsViewModel>, PlayerStatisticsView>();
            container.Register<IView<PlayerAchievementsViewModel>, PlayerAchievements>();
            container.Register<IView<GameListViewModel>, CompletedGamesView>();
            container.Register<IView<RecommendedAppsViewModel>, RecommendedApps>();
            container.Register<IView<StoreViewModel>, Store>();
            container.Register<IView<WebViewerViewModel>, WebViewer>();
            container.Register<IView<LevelsViewModel>, Levels>();
            // Dialogs are registered under IDialog<T> rather than IView<T>, so they resolve
            // through a separate interface from full screens.
            container.Register<IDialog<CoinsDialogViewModel>, CoinsDialog>();
            container.Register<IDialog<SettingsDialogViewModel>, SettingsDialog>();
            container.Register<IDialog<LanguageChangeDialogViewModel>, LanguageChangeDialog>();
            container.Register<IDialog<ChallengeLanguageDialogViewModel>, ChallengeLanguageDialog>();
            container.Register<IDialog<WebViewDialogViewModel>, WebViewDialog>();
        }
    }
}
