/*
 * Hosts the Xamarin.Forms application on Android and ties its lifecycle to platform services.
 * OnCreate initializes Forms, crash reporting and analytics, publishes the activity through the
 * static Current field, loads the App and makes sure the database file is in place before marking
 * the App as ready. When Constants.FREE_APP_NAME is non-empty, OnCreate builds a Google API client
 * for app indexing and attaches a page-changed handler. OnStart connects that client, OnStop
 * disconnects it, and OnDestroy detaches the handler. Home presses, activity results and new
 * intents are routed to the Forms pages, the in-app purchase helper and the intent handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gardaria.Commons.Log;
using Gardaria.MobiDic.CommonShared;
using Gardaria.MobiDic.CommonShared.Android;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.ResourceProvider;
using Gardaria.MobiDic.Droid.Platform;
using Gardaria.MobileBook.Droid.Flurry;
using Xamarin;
using Xamarin.Forms;
using Gardaria.MobiDic.Utils;

namespace Gardaria.MobiDic.Droid
{
    [Activity(Label = "Arabic", Icon = "@drawable/icon", LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        /// <summary>
        /// Static handle to the running activity. It is assigned in OnCreate and reset to null in
        /// OnDestroy, so it is null before creation and after destruction.
        /// </summary>
        public static MainActivity Current;

        private App _applicationInstance;
        private SQLite_Android _provider;
		protected Android.Gms.Common.Apis.GoogleApiClient GoogleApiClient;
		private Android.Net.Uri _previousPageUri;

		public AndroidInAppPurchases AndroidInAppPurchases
		{
			get;
			set;
		}

		/// <summary>
		/// Created lazily on first access. When Utility.UseDatabase is set, the first access is the
		/// IsDbFileExist call on the UI thread in OnCreate, so the later background copy task
		/// reuses that same instance.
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

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
			
            Xamarin.Forms.Forms.Init(this, bundle);

            // Guarded so that a recreated activity does not initialize Insights a second time in
            // the same process.
            if (!Insights.IsInitialized)
            {
                Insights.Initialize("YOUR_INSIGHTS_API_KEY", this.ApplicationContext, false);
            }
            
            Initializer.AndroidInitialization(this, this.ApplicationContext);

            // Subscribed each time OnCreate runs. The handler only reports the exception to
            // Insights and does not mark it as handled.
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
            FlurryClient.Current.Init(this);

            Current = this;

            _applicationInstance = new App();
            LoadApplication(_applicationInstance);

            // Without a database, the App is marked initialized immediately and OnDbInitialized is
            // not called here.
            if (Utility.UseDatabase)
            {
                _applicationInstance.IsDbInitialized = Provider.IsDbFileExist();
                if (_applicationInstance.IsDbInitialized) _applicationInstance.OnDbInitialized();

                // A missing file is copied off the UI thread, and once the copy returns the flag
                // and callback are set together under a lock on the App object. If CopyDbFile
                // throws, the flag stays false and the callback never runs.
                if (!_applicationInstance.IsDbInitialized)
                {
                    Task.Run(() =>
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
            {
                _applicationInstance.IsDbInitialized = true;
            }

			// This is the same condition as IsDeepLinkingEnabled. OnStart, OnStop and OnDestroy
			// rely on it to know that GoogleApiClient exists and that the handler was attached.
			if (!string.IsNullOrEmpty(Constants.FREE_APP_NAME))
            {
                GoogleApiClient = new GoogleApiClient.Builder(this)
                    .AddApi(Android.Gms.AppIndexing.AppIndex.API).Build();
                _applicationInstance.PageChanged += OnApplicationPageChanged;
                ProcessExternalIntent(this.Intent);
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (IsDeepLinkingEnabled())
            {
                GoogleApiClient.Connect();
            }

            // Reports the data URI the activity was launched with as an install campaign. A
            // missing intent or URI ends the method early, and any exception is swallowed so
            // analytics cannot break startup.
            try
            {
                Intent intent = this.Intent;
                if (intent == null)
                {
                    return;
                }

                Android.Net.Uri uri = intent.Data;
                if (uri == null)
                {
                    return;
                }

                string uriStr = uri.ToString();

                if (!string.IsNullOrEmpty(uriStr))
                {
                    Logger.TrackInstallCampaign(uriStr);
                }
            }
            catch (Exception)
            {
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
        
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The action-bar home button opens the homepage only when MainPage is the sole page on
            // the navigation stack. Deeper stacks, other root pages and any exception all fall
            // through to the base handling.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                try
                {
                    var nav = NavigationUtils.MainPageNavigation;
                    if (nav.NavigationStack.Count == 1)
                    {
                        var mainPage = nav.NavigationStack[0] as Gardaria.MobiDic.Pages.MainPage;
                        if (mainPage != null)
                        {
                            mainPage.OpenHomepage();
                            return true;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return base.OnOptionsItemSelected(item);
        }

		/// <summary>
		/// Every result is forwarded to the purchase helper when one is assigned;
		/// base.OnActivityResult is not called.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			AndroidInAppPurchases?.OnActivityResult(requestCode, resultCode, data);
		}

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            if (Insights.IsInitialized)
            {
                Insights.Report(e.Exception);
            }
        }

        /// <summary>
        /// Disconnects purchases first, then detaches the page handler under the same condition
        /// that attached it in OnCreate. Both references are dropped before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            AndroidInAppPurchases?.Disconnect();

            if (_applicationInstance != null)
            {
                if (IsDeepLinkingEnabled())
                {
                    _applicationInstance.PageChanged -= OnApplicationPageChanged;
                }
                _applicationInstance = null;
            }
            Current = null;
            base.OnDestroy();
        }

		private void OnApplicationPageChanged(object sender, PageInfo page)
		{
			
		}

		private bool IsDeepLinkingEnabled()
		{
			return !string.IsNullOrEmpty(Constants.FREE_APP_NAME);
		}

		/// <summary>
		/// The new intent is handled before the base call.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
			ProcessExternalIntent(intent);
			base.OnNewIntent(intent);
		}

		private void ProcessExternalIntent(Intent intent)
		{
		}

		private static bool IsExternalAppIntent(Android.Net.Uri uri)
		{
			try
			{
				return uri.Scheme.ToLower().StartsWith(Constants.FreeAppScheme)
					&& uri.Host.ToLower() == "go";
			}
			catch
			{
				return false;
			}
		}

		private void ProcessExternalAppIntent(Android.Net.Uri uri)
		{
			string word = GetWordFromUri(uri, false);

			OpenAppPage(word);
		}

		private static bool IsExternalWebIntent(Android.Net.Uri uri)
		{
			try
			{
				return uri.Scheme.ToLower() == Constants.DEEP_LINK_URI_SCHEME
					&& uri.Host.ToLower().EndsWith(Constants.DEEP_LINK_HOST_NAME);
			}
			catch
			{
				return false;
			}
		}

		private void ProcessExternalWebIntent(Android.Net.Uri uri)
		{
			string word = GetWordFromUri(uri, true);

			OpenAppPage(word);
		}

		private static string GetWordFromUri(Android.Net.Uri uri, bool isForWeb = false)
		{
			string word = uri.EncodedPath;
			if (!string.IsNullOrEmpty(word))
			{
				if (word.Contains("/"))
				{
					word = word.Substring(word.LastIndexOf("/") + 1);
				}
				word = Utility.UrlDecode(word);
			}
			return word;
		}

		private void OpenAppPage(string word)
		{
			RunOnUiThread(() => {
				if (string.IsNullOrEmpty(word))
				{
					App.OpenHomepage(isDeepLink: true);
				}
				else
				{
					App.SearchText(word, isDeepLink: true);
				}
			});
		}
    }
}
