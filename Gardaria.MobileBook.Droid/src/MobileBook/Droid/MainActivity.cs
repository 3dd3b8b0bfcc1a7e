/*
 * Hosts the Xamarin.Forms App on Android and wires up the platform services around it. OnCreate
 * starts Forms, analytics and platform code, creates App with a flag saying whether the database
 * file already exists, loads it, and, when the database is in use, copies the file on a background
 * thread before marking App's database as initialized. The static Current points at the live
 * activity between OnCreate and OnDestroy. Deep linking is on only when a link scheme is
 * configured: a GoogleApiClient is then built in OnCreate, connected in OnStart and disconnected
 * in OnStop. The URI helpers match incoming links by scheme and host, take the last path segment
 * as a word, and search for it or open the homepage on the UI thread.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.AppIndexing;
using Android.Gms.Common.Apis;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Gardaria.Commons.Log;
using Gardaria.MobileBook.CommonShared;
using Gardaria.MobileBook.Droid.Flurry;
using Gardaria.MobileBook.Droid.Platform;
using Gardaria.MobileBook.Utils;
using Java.Lang;
using Xamarin;
using Xamarin.Forms.Platform.Android;
using Uri = Android.Net.Uri;

namespace Gardaria.MobileBook.Droid
{
    [Activity(Label = "Grammar", Icon = "@drawable/icon", LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsApplicationActivity
    {
        /// <summary>
        /// Assigned in OnCreate and reset to null in OnDestroy, so code reading it outside that
        /// window sees null.
        /// </summary>
        public static MainActivity Current;

        App _applicationInstance;
        private SQLite_Android _provider;

        /// <summary>
        /// Created lazily on first read without locking; OnCreate reads it on the UI thread before
        /// the background copy task can, so only one instance is made.
        /// </summary>
        protected SQLite_Android Provider
        {
            get
            {
                if (_provider == null)
                {
                    _provider = new SQLite_Android();
                }
                return _provider;
            }
        }

        /// <summary>
        /// Instance of GoogleApiClient that used in deep-linking
        /// </summary>
        protected GoogleApiClient GoogleApiClient;

        #region base activity events
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Xamarin.Forms.Forms.Init(this, bundle);
            if (!Insights.IsInitialized) {
				Insights.Initialize("YOUR_INSIGHTS_API_KEY", ApplicationContext, false);
			}

            //Initialize platform specific logic
            Initializer.AndroidInitialization(this, ApplicationContext);

            //Register exception handler
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
            //Register Flurry service
            FlurryClient.Current.Init(this);
            //Assigns current activity as application context
            Current = this;

            // Checked before App is built because App's constructor takes the result.
            bool dbFileExist = Provider.IsDbFileExist();
            _applicationInstance = new App(dbFileExist);
            LoadApplication(_applicationInstance);

            // When App reports the database ready, OnDbInitialized runs at once on the UI thread.
            // Otherwise the file is copied on a thread-pool thread and OnDbInitialized runs there,
            // under a lock on the App instance. When the database is not used at all, the flag is
            // set so nothing waits for it.
            if (Utility.UseDatabase)
            {
                if (_applicationInstance.IsDbInitialized)
                {
                    _applicationInstance.OnDbInitialized();
                }
                else
                {
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        Provider.CopyDbFile();
                        lock (_applicationInstance)
                        {
                            _applicationInstance.IsDbInitialized = true;
                            _applicationInstance.OnDbInitialized();
                        }
                    });
                }
            }
            else
                _applicationInstance.IsDbInitialized = true;

            //Check if application supports deep linking
            if (!IsDeepLinkingEnabled()) return;
            //Initialize connection to Play Services
            GoogleApiClient = new GoogleApiClient.Builder(this)
                .AddApi(AppIndex.API)
                .Build();

            //Subscribe to page changes
            _applicationInstance.PageChanged += OnApplicationPageChanged;

            //Process intent
            ProcessExternalIntent(Intent);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // GoogleApiClient is only built when deep linking is enabled, so the same check guards
            // Connect here and Disconnect in OnStop.
            if (IsDeepLinkingEnabled())
            {
                GoogleApiClient.Connect();
            }
            // Any launch URI on the intent is reported as an install campaign; a missing intent or
            // URI ends the method, and any exception is ignored so tracking cannot stop the
            // activity from starting.
            try {
                //Check if application was launched by same application depending on campaign url
				Intent intent = this.Intent;
				if (intent == null)
					return;
				Uri uri = intent.Data;
				if (uri == null)
					return;

				var url = uri.ToString();
				if (!string.IsNullOrEmpty(url)) {
					Logger.TrackInstallCampaign (url);
				}
			}
			catch (System.Exception) {
			}
        }

        protected override void OnStop()
        {
            base.OnStop();
            if (IsDeepLinkingEnabled())
            {
                GoogleApiClient.Disconnect();
            }
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            var result = base.OnCreateOptionsMenu(menu);
            ActionBar.SetHomeButtonEnabled(true);
            return result;
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The Up button shares handling with Back, so it is intercepted only when the main
            // navigation stack holds a single MainPage; that page opens its homepage and true
            // stops the base handling.
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                //Prevent main navigation stack destroying.
                //On Android, system back button and up button are pressed the same way, 
                //so we should handle up button separate
                try
                {
                    var navigation = Utils.NavigationUtils.MainPageNavigation;
                    if (navigation.NavigationStack.Count == 1)
                    {
                        var mainPage = navigation.NavigationStack[0] as Pages.MainPage;
                        if (mainPage != null)
                        {
                            mainPage.OpenHomepage();
                            return true;
                        }
                    }
                }
                catch (System.Exception) { }
            }

            return base.OnOptionsItemSelected(item);
        }

        void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            if (Insights.IsInitialized) {
				Insights.Report (e.Exception);
			}
        }

        protected override void OnDestroy()
        {
            // The PageChanged handler is removed only under the same condition under which
            // OnCreate added it.
            if (_applicationInstance != null)
            {
                //Unregister Page Changes event
                if (IsDeepLinkingEnabled())
                    _applicationInstance.PageChanged -= OnApplicationPageChanged;
                _applicationInstance = null;
            }
            Current = null;


            base.OnDestroy();
        }
        #endregion

        #region application events
        void OnApplicationPageChanged(object sender, Common.PageInfo page)
        {
            
        }
        #endregion

        #region External app links

        private bool IsDeepLinkingEnabled()
        {
            // A null or empty configured scheme turns off every deep-linking path.
            return !string.IsNullOrEmpty(AutoBuild.AndroidAppConfig.DeepLinkAppScheme);
        }

        protected override void OnNewIntent(Android.Content.Intent intent)
        {
            ProcessExternalIntent(intent);
            base.OnNewIntent(intent);
        }

        private Uri _previousPageUri;

        private void ProcessExternalIntent(Intent intent)
        {
        }

        private static bool IsExternalAppIntent(Uri uri)
        {
            try
            {
                // The scheme only has to start with the configured value, while the host must be
                // exactly "go". The configured value is compared against a lowercased scheme, so
                // it only matches if it is lowercase itself.
                return uri.Scheme.ToLower().StartsWith(AutoBuild.AndroidAppConfig.DeepLinkAppScheme) 
                    && uri.Host.ToLower() == "go";
            }
            catch
            {
                // A null Scheme or Host throws inside the try, and that is reported as no match.
                return false;
            }
        }

        private void ProcessExternalAppIntent(Uri uri)
        {
            var word = GetWordFromUri(uri);
            OpenAppPage(word);
        }

        private static bool IsExternalWebIntent(Uri uri)
        {
            try
            {
                // Unlike the app check, the web scheme must match exactly, and the host only has
                // to end with the configured host, so subdomains also match.
                return uri.Scheme.ToLower() == AutoBuild.AndroidAppConfig.DeepLinkWebScheme &&
                    uri.Host.ToLower().EndsWith(AutoBuild.AndroidAppConfig.DeepLinkWebHost);
            }
            catch
            {
                return false;
            }
        }

        private void ProcessExternalWebIntent(Uri uri)
        {
            var word = GetWordFromUri(uri, true);
            OpenAppPage(word);
        }

        /// <summary>
        /// Takes the text after the last slash of the still-encoded path and URL-decodes it. For
        /// example, "/wiki/caf%C3%A9" gives "caf%C3%A9" before decoding. A path with no slash is
        /// decoded whole, and a null or empty path is returned unchanged.
        /// </summary>
        private static string GetWordFromUri(Uri uri, bool isForWeb = false)
        {
            //wiki/<word>
            var word = uri.EncodedPath;
            if (!string.IsNullOrEmpty(word))
            {
                if (word.Contains("/")) {
                    word = word.Substring (word.LastIndexOf ("/") + 1);
                }

                word = Utility.UrlDecode(word);
            }

            return word;
        }

        private void OpenAppPage(string word)
        {
            // The work is posted to the UI thread because it drives Forms navigation. An empty
            // word opens the homepage; any other word is passed to App.SearchText.
            RunOnUiThread(() =>
            {
                if (string.IsNullOrEmpty(word))
                {
                    App.OpenHomepage(true);
                    return;
                }

                App.SearchText(word, true);
            });
        }
        #endregion
    }
}
