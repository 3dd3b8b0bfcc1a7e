namespace Gardaria.Core
{
    using Gardaria.Commons.Storage;
    using Gardaria.Core.PushNotifications;
    using Gardaria.Core.Purchases;
    using System;
    using TinyIoC;

    /// <summary>
    /// Static access point for shared services. Container-backed members are resolved on first
    /// access and cached for the life of the process.
    /// </summary>
    public class Infrastructure
    {
        private static GameManager _gameManager;
        private static WordArchive _wordArchive;
        private static SimpleStorage _storage;
        private static Sharer _sharer;
        private static AuthorizationManager _authorizationManager;
        private static Func<Sharer> _sharerFactory;
        private static Lazy<SoundManager> _soundManager;
        private static Lazy<IBaseNotifier> _notifier;
        private static Lazy<IInAppPurchases> _inAppPurchases;
        private static Lazy<AdManager> _adManager;
        
        /// <summary>
        /// Resolved once and cached. A later re-registration in the container is not seen after the
        /// first access.
        /// </summary>
        public static SimpleStorage Storage => _storage ?? (_storage = TinyIoCContainer.Current.Resolve<SimpleStorage>());

        public static Sharer Sharer => _sharer ?? (_sharer = _sharerFactory?.Invoke() ?? TinyIoCContainer.Current.Resolve<Sharer>());

        /// <summary>
        /// The dictionary apps' platform services, each created by its factory on first use (null
        /// until Initialize).
        /// </summary>
        public static SoundManager SoundManager => _soundManager?.Value;

        public static IBaseNotifier Notifier => _notifier?.Value;

        public static IInAppPurchases InAppPurchases => _inAppPurchases?.Value;

        public static AdManager AdManager => _adManager?.Value;

        /// <summary>
        /// True while a dictionary app shows offline content (no connection or "stay offline").
        /// </summary>
        public static bool IsWorkingOffline { get; set; }

        /// <summary>
        /// Keeps the dictionary apps' settings in the storage group of the given name (the package
        /// name), through the platform's SimpleStorage.EditGroup.
        /// </summary>
        public static void InitializeStorage(string groupName)
        {
            _storage = SimpleStorage.EditGroup(groupName);
        }

        public static void Initialize(Func<Sharer> sharer, Func<IInAppPurchases> inAppPurchases, Func<AdManager> adManager, Func<SoundManager> soundManager, Func<IBaseNotifier> notifier)
        {
            Initialize(sharer, soundManager, notifier);
            _inAppPurchases = new Lazy<IInAppPurchases>(inAppPurchases);
            _adManager = new Lazy<AdManager>(adManager);
        }

        public static void Initialize(Func<Sharer> sharer, Func<SoundManager> soundManager, Func<IBaseNotifier> notifier)
        {
            _sharer = null;
            _sharerFactory = sharer;
            _soundManager = new Lazy<SoundManager>(soundManager);
            _notifier = new Lazy<IBaseNotifier>(notifier);
        }

        public static AuthorizationManager AuthorizationManager => _authorizationManager ?? (_authorizationManager = TinyIoCContainer.Current.Resolve<AuthorizationManager>());

        /// <summary>
        /// Not cached: every access resolves from the container again.
        /// </summary>
        public static Common.Storage.AssetManager AssetManager => TinyIoCContainer.Current.Resolve<Common.Storage.AssetManager>();

        /// <summary>
        /// Created directly rather than resolved, so a container registration for this type is
        /// ignored.
        /// </summary>
        public static GameManager GameManager => _gameManager ?? (_gameManager = new GameManager());

        public static WordArchive WordArchive => _wordArchive ?? (_wordArchive = new WordArchive());
        
        /// <summary>
        /// Occurs when purchasing complete.
        /// </summary>
        public static event EventHandler PurchasingComplete;

        public static event EventHandler<PushNotificationEventArgs> PushNotificationReveived;

        /// <summary>
        /// Occurs when the ads are switched on or off, e.g. after remove ads is bought.
        /// </summary>
        public static event EventHandler AdStateUpdated;

        public static void OnAdStateUpdated()
        {
            AdStateUpdated?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when a dictionary app has opened a page.
        /// </summary>
        public static event EventHandler PageOpened;

        public static void OnPageOpened()
        {
            PageOpened?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Raised with a null sender because the event is static. Handlers must read the
        /// notification from the event args.
        /// </summary>
        public static void OnPushNotification(GameNotification notification)
        {
            PushNotificationReveived?.Invoke(null, new PushNotificationEventArgs(notification));
        }

        public static void OnPurchase()
        {
            PurchasingComplete?.Invoke(null, EventArgs.Empty);
        }

        public class PushNotificationEventArgs : EventArgs
        {
            public GameNotification GameNotification { get; private set; }

            public PushNotificationEventArgs(GameNotification gameNotification)
            {
                GameNotification = gameNotification;
            }
        }
    }
}
