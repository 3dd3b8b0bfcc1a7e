/*
 * Holds app-wide state that a platform-specific subclass fills in: device and version details, the
 * stored application settings, the shared PlayerData and the time of last activity. Most of these
 * are read lazily from Infrastructure.Storage or from abstract methods on first access, then
 * cached. Current resolves one AppEnvironment from the TinyIoC container and keeps it in a static
 * field. GetUserAgent builds a slash-separated template once, then fills its time, ad and pro
 * slots on each call. It records a new activity time only after more than eight hours have passed.
 * Settings changes reach storage only through SaveApplicationSettings or SetPro.
 */
using Gardaria.Commons.Utilities;
using Gardaria.Core.Messages;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using TinyIoC;
using TinyMessenger;

namespace Gardaria.Core
{
    public abstract class AppEnvironment : IDisposable
    {
        /// <summary>
        /// Static, so every AppEnvironment instance shares it. It is created on the first
        /// PlayerData access and cleared by Dispose.
        /// </summary>
        private static PlayerData _playerData = null;
        private ApplicationSettings _applicationSettings;
        protected string _appVersion;
        protected DateTime? _firstStart;
        private DateTime? _lastActivity;
        private string _userAgentTemplate;

        /// <summary>
        /// Written as the second segment of the user agent, right after the leading "X /".
        /// </summary>
        public int ApiVersion { get; } = 3;
        
        /// <summary>
        /// PlayerData uses this list to decide whether the device UI language can be used as a
        /// fallback game language.
        /// </summary>
        public static string[] AvailableLanguages { get; } = new[] { "en", "ru", "es", "de", "fr", "it", "pl", "pt", "nl", "no", "el", "tr" };

        protected AppEnvironment()
        {

        }

        protected abstract string GetAppVersion();
        protected abstract DateTime GetFirstAppStart();

        public bool IsInitialized { get; protected set; }
        
        public string DeviceAndPlatform { get; protected set; }
        public string DeviceName { get; protected set; }
        public int ScreenWidth { get; protected set; }
        public int ScreenHeight { get; protected set; }
        public string OsVersion { get; protected set; }
        public string AppName { get; set; }
        /// <summary>
        /// Both values come from the subclass once and are then cached. Later changes on the
        /// platform side are not picked up.
        /// </summary>
        public string AppVersion => _appVersion ?? (_appVersion = GetAppVersion());
        public DateTime FirstStart => _firstStart ?? (_firstStart = GetFirstAppStart()) ?? DateTime.Today;

        /// <summary>
        /// The getter loads the value from storage only while the field is empty and the key
        /// exists. It returns null when nothing was ever stored.
        /// </summary>
        public DateTime? LastActivity
        {
            get
            {
                if (!_lastActivity.HasValue && Infrastructure.Storage.HasKey("LastActivityDateTime"))
                {
                    _lastActivity = Infrastructure.Storage.GetDateTime("LastActivityDateTime");
                }
                return _lastActivity;
            }
            private set
            {
                // Only non-null values are persisted. Setting null clears the field alone, so the
                // next get reloads the stored time.
                if(value.HasValue)
                    Infrastructure.Storage.PutDateTime("LastActivityDateTime", value.Value);
                _lastActivity = value;
            }
        }

        /// <summary>
        /// Runs once per instance, because later calls return at the guard. Overrides must call the
        /// base method to get the flag and the subscription.
        /// </summary>
        protected virtual void Initialize()
        {
            if (IsInitialized) return;
            IsInitialized = true;
            TinyIoCContainer.Messenger.Subscribe<CurrentPlayerUpdated>(CurrentPlayerUpdated);
        }

        #region Event handlers

        private void CurrentPlayerUpdated(CurrentPlayerUpdated currentPlayerUpdated)
        {
        }

        #endregion

        /// <summary>
        /// Loads the settings once, passing fresh defaults as the fallback. The branch below runs
        /// only when that read still gives null although the key exists. It then rereads the raw
        /// stored text as Base64 UTF-8 XML and deserializes it directly. Any exception there yields
        /// new defaults.
        /// </summary>
        public ApplicationSettings ApplicationSettings
        {
            get
            {
                if (_applicationSettings == null)
                    _applicationSettings = Infrastructure.Storage.Get(StorageKeys.ApplicationSettings, new ApplicationSettings());
                if (_applicationSettings == null && Infrastructure.Storage.HasKey(StorageKeys.ApplicationSettings))
                {
                    //fix for "http://schemas.datacontract.org/2004/07/Gardaria"
                    try
                    {
                        var decoded = Infrastructure.Storage.Get(StorageKeys.ApplicationSettings);
                        if (decoded != null)
                        {
                            var decodedBytes = Convert.FromBase64String(decoded);
                            var tmp = Encoding.UTF8.GetString(decodedBytes, 0, decodedBytes.Length);
                            // Rewrites the old data contract namespace ending in Gardaria to the
                            // one ending in Gardaria.Core. After this, stored XML written under
                            // the old name matches the current ApplicationSettings contract.
                            tmp = tmp.Replace("\"http://schemas.datacontract.org/2004/07/Gardaria\"", "\"http://schemas.datacontract.org/2004/07/Gardaria.Core\"");
                            decodedBytes = Encoding.UTF8.GetBytes(tmp);
                            using (var stream = new MemoryStream(decodedBytes))
                            {
                                var ser = new DataContractSerializer(typeof(ApplicationSettings));
                                _applicationSettings = ser.ReadObject(stream) as ApplicationSettings;
                            }
                        }   
                    }
                    catch
                    {
                        _applicationSettings = new ApplicationSettings();
                    }
                }
                return _applicationSettings;
            }
        }

        /// <summary>
        /// Changes made through the ApplicationSettings property stay in memory only until this
        /// writes the cached object back.
        /// </summary>
        public void SaveApplicationSettings()
        {
            Infrastructure.Storage.Put(StorageKeys.ApplicationSettings, ApplicationSettings);
        }

        /// <summary>
        /// The PlayerData constructor subscribes to messages and reads AuthorizationManager and
        /// Storage. The first access therefore needs Infrastructure to be ready.
        /// </summary>
        public static PlayerData PlayerData => _playerData ?? (_playerData = new PlayerData());

        public string GetUserAgent()
        {
            return GetUserAgent(null);
        }

        /// <summary>
        /// The template from BuildUserAgent is built on the first call and reused afterwards. Its
        /// {1} slot is filled from adStatus when given, otherwise from the stored AdStatus. For
        /// example, with adStatus null, AdStatus true and a non-pro player, {1} becomes "1" and {2}
        /// becomes "0".
        /// </summary>
        public string GetUserAgent(bool? adStatus)
        {
            if (_userAgentTemplate == null)
            {
                _userAgentTemplate = BuildUserAgent();
            }

            string ua;
            // This reads the field rather than the PlayerData property, so it never creates
            // PlayerData. The ?? binds before ?:, and an absent player counts as "0".
            var proId = _playerData?.IsPro ?? false ? "1" : "0";
            var ads = (adStatus ?? ApplicationSettings.AdStatus) ? "1" : "0";
            // If the last activity is unknown or more than eight hours old, the time is stored and
            // its Unix timestamp fills {0}. For example, after nine hours the slot gets a new
            // timestamp, while after two hours it stays empty and the agent shows "//" there.
            if (LastActivity == null || (DateTime.UtcNow - LastActivity.Value).TotalHours > 8)
            {
                LastActivity = DateTime.UtcNow;
                var now = (int)LastActivity.Value.GetUnixTimestamp();
                ua = string.Format(_userAgentTemplate, now, ads, proId);
            }
            else
            {
                ua = string.Format(_userAgentTemplate, "", ads, proId);
            }

            return ua;
        }

        /// <summary>
        /// Only {0}, {1} and {2} are left as format slots. Language, first start, device and screen
        /// values are fixed when this runs, so later changes to them do not appear in the agent.
        /// </summary>
        private string BuildUserAgent()
        {
            var template = "X /";
            var start = FirstStart.GetUnixTimestamp();
            template += ApiVersion + "/";
            template += "{0}/"; //now
            template += ApplicationSettings.Language + "/";
            template += start + "/";
            template += "{1}/"; //adStatus
            template += "{2}/"; //proId
            template += DeviceAndPlatform + "/";
            // For example, version "1.4D" becomes "1.4", so debug and release builds report the
            // same version.
            template += AppName + " " + AppVersion.TrimEnd('D') + "/"; //remove D for debug, release app name will not change after debug
            template += DeviceName + "/";
            template += OsVersion + "/";
            template += ScreenWidth + "/";
            template += ScreenHeight;
            return template;
        }

        /// <summary>
        /// The container must already have an AppEnvironment registration before this is first
        /// read. The resolved instance is then kept for the life of the process.
        /// </summary>
        public static AppEnvironment Current => _instance ?? (_instance = TinyIoCContainer.Current.Resolve<AppEnvironment>());

        private static AppEnvironment _instance;
        public void SetPro(bool isPro)
        {
            // The flag can only be switched on here. Passing false keeps an existing true, and the
            // result is saved at once.
            ApplicationSettings.IsPro = isPro || ApplicationSettings.IsPro;
            SaveApplicationSettings();
        }

        /// <summary>
        /// Disposing PlayerData releases its message subscription. Clearing the static field makes
        /// the next PlayerData access build a new one.
        /// </summary>
        public void Dispose()
        {
            _playerData?.Dispose();
            _playerData = null;
        }
    }
}
