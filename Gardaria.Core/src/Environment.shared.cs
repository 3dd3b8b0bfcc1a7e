/*
 * Holds process-wide app and device details behind one lazily created instance, built by a factory
 * that host code assigns before first use. Subclasses fill the device fields through protected
 * setters and supply the base URL and the current language. Last-activity time and application
 * settings are loaded from Infrastructure.Storage on first read, then cached. A slash-separated
 * user-agent string is built from these values, cached, and rebuilt whenever
 * Infrastructure.AdStateUpdated fires.
 */
using System;
using Gardaria.Commons.Utilities;

namespace Gardaria.Core
{
    public abstract class Environment
    {
        /// <summary>
        /// Must be set before Current is first read; while it is null, Current returns null and
        /// keeps retrying on later reads.
        /// </summary>
        public static Func<Environment> EnvironmentCreator { get; set; }

        private static Environment _instance;
        private static readonly object syncRoot = new Object();

        public static Environment Current
        {
            get
            {
                // The outer check avoids locking once the instance exists; the inner check under
                // the lock stops two racing threads from both calling the factory.
                if (_instance == null && EnvironmentCreator != null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null && EnvironmentCreator != null)
                        {
                            _instance = EnvironmentCreator();
                            // Subscribed only once, at creation, so the cached user agent picks up
                            // changed values such as IsRemoveAdsBought.
                            Infrastructure.AdStateUpdated += delegate { _instance._userAgent = _instance.BuildUserAgent(); };
                            return _instance;
                        }
                    }
                }

                return _instance;
            }
        }

        public abstract string BaseUrl { get; }

        protected abstract string GetCurrentLanguage();

        private string _appMarketName;

        protected string AppMarketName
        {
            set { _appMarketName = value; }
        }

        public string DeviceAndPlatform { get; protected set; }

        public string DeviceName { get; protected set; }

        public int ScreenWidth { get; protected set; }

        public int ScreenHeight { get; protected set; }

        public string OsVersion { get; protected set; }

        public bool IsKitKatOrAbove { get; protected set; }

        public string AppName { get; set; }

        public string AppVersion { get; protected set; }

        public string PackageName { get; protected set; }

        public string RemoveAdsSku { get; protected set; }

        private DateTime? _lastActivity;
        public DateTime? LastActivity
        {
            get
            {
                // A missing key leaves the value null, so storage is checked again on every read
                // until SetLastActivity runs.
                if (_lastActivity == null && Infrastructure.Storage.HasKey("LastActivityDateTime"))
                    _lastActivity = Infrastructure.Storage.GetDateTime("LastActivityDateTime", default(DateTime));

                return _lastActivity;
            }
            private set { _lastActivity = value; }
        }

        public DateTime FirstStart { get; protected set; }

        /// <summary>
        /// Updates storage and the cache but leaves an already built UserAgent unchanged.
        /// </summary>
        public void SetLastActivity()
        {
            DateTime newVal = DateTime.UtcNow;
            Infrastructure.Storage.PutDateTime("LastActivityDateTime", newVal);
            LastActivity = newVal;
        }

        ApplicationSettings _applicationSettings;
        public ApplicationSettings ApplicationSettings
        {
            get
            {
                if(_applicationSettings == null)
                {
                    // When nothing is stored, a fresh ApplicationSettings is used. Edits to the
                    // cached object reach storage only through SaveApplicationSettings.
                    _applicationSettings = Infrastructure.Storage.Get<ApplicationSettings>("ApplicationSettings", new ApplicationSettings());
                    SetDefaultsForNewSettings(_applicationSettings);
                }

                return _applicationSettings;
            }
        }

        private void SetDefaultsForNewSettings(ApplicationSettings applicationSettings)
        {
            // Settings saved before font sizes existed read back 0; they get the default size.
            applicationSettings.FontSize = applicationSettings.FontSize > 0 ? applicationSettings.FontSize : 16;
        }

        public void SaveApplicationSettings()
        {
            // Writes the whole settings object under the key it was read from.
            Infrastructure.Storage.Put("ApplicationSettings", ApplicationSettings);
        }

        private string _userAgent;
        public string UserAgent
        {
            get
            {
                // Built once and reused; device fields set after this point appear only after the
                // AdStateUpdated handler rebuilds it.
                if (_userAgent == null)
                    _userAgent = BuildUserAgent();

                return _userAgent;
            }
        }

        private string BuildUserAgent()
        {
            string activityBlock = " /";
            double timeFirstStart = FirstStart.GetUnixTimestamp();

            // A last activity 10 hours ago with Unix time 5000 gives " /5000/"; one 2 hours ago
            // gives " //".
            if (LastActivity != null && (DateTime.UtcNow - LastActivity.Value).TotalHours > 8)
            {
                activityBlock += (int)LastActivity.Value.GetUnixTimestamp() + "/";
            }
            else
            {
                activityBlock += "/";
            }

            string userAgent = activityBlock;
            userAgent += GetCurrentLanguage() + "/";
            // This is a double, so it is appended with double formatting rather than truncated
            // like the activity time.
            userAgent += timeFirstStart + "/";
            // "0/" once remove-ads is bought, otherwise "1/".
            userAgent += ApplicationSettings.IsRemoveAdsBought ? "0/" : "1/";
            userAgent += "0/";
            userAgent += DeviceAndPlatform + "/";
            userAgent += AppName + " " + AppVersion + "/";
            userAgent += DeviceName + "/";
            userAgent += OsVersion + "/";
            userAgent += ScreenWidth + "/";
            // The last segment has no trailing slash.
            userAgent += ScreenHeight;
            return userAgent;
        }
    }
}
