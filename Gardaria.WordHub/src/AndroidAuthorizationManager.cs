/*
 * Signs the user in to Facebook, Google, Twitter or Vk on Android and hands the resulting token,
 * or null on failure, to the handler from the latest SignInOnDevice call, always on the UI thread.
 * Facebook uses the SDK's LoginManager, and its results return through the shared CallbackManager.
 * Google uses a lazily built API client whose connection callbacks go to the same listener. Once
 * connected, AuthorizeGooglePlus fetches an OAuth token on a worker thread. Twitter and Vk open a
 * browser login that redirects back to the app's wordhub link. The host activity must forward its
 * results to OnActivityResult, and CanRegisterPushNotificationOnDevice must report true before the
 * push methods do anything.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Auth;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Gcm;
using Android.Gms.Plus;
using Android.Media;
using Android.Net;
using Gardaria.Common.Devices;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.Games.Shared;
using Gardaria.WordHub.Common;
using Xamarin.Facebook;
using Gardaria.Connect;
using Xamarin.Facebook.Login;
using Android.App;
using Uri = Android.Net.Uri;

namespace Gardaria
{
    [DebuggerDisplay("AndroidGameCore = {_debugInfo}")]
    public class AndroidAuthorizationManager : AuthorizationManager
    {
        #region Constants
        /// <summary>
        /// Request codes passed to StartActivityForResult and StartIntentSenderForResult and
        /// matched in OnActivityResult; they must stay distinct from each other and from codes the
        /// Facebook callback manager handles.
        /// </summary>
        public const int RequestCodeAuthGoogleAccount = 10001;
        public const int RequestCodeAuthTwitterAccount = 10002;
        public const int RequestCodeGoogleSharing = 20001;
        public const int RequestCodePlayServicesResolution = 9000;
        #endregion

        #region Fields
        /// <summary>
        /// Created on first use by Listener and registered both for Google connection callbacks and
        /// for Facebook login results.
        /// </summary>
        private AndroidGameCoreEventListener _androidListener;
        /// <summary>
        /// Keeps SDK initialization and callback registration to once per instance.
        /// </summary>
        private bool _facebookInitialized;
        private MediaPlayer _backgroundMediaPlayer;
        private MediaPlayer _mediaPlayerButtonPressed;
        private MediaPlayer _mediaPlayerNewGame;
        private MediaPlayer _mediaPlayerWin;
        private MediaPlayer _mediaPlayerWrong;
        private Action<List<string>> _friendsListFetchedHandler;
        private IGoogleApiClient _googleApiClient;
        private bool _isAmazonAvailable;
        /// <summary>
        /// Set to true only by CheckPushServices and never reset here; until then push registration
        /// reports null and unregistration does nothing.
        /// </summary>
        private bool _isGooglePlayAvailable;
        /// <summary>
        /// Replaced on each SignInOnDevice call, including with null, so only the latest request is
        /// notified.
        /// </summary>
        private Func<SocialNetworks, string, Task> _onCompleteHandler;
        /// <summary>
        /// Stored by GetTokenForPushNotificationOnDevice and invoked by FinishPushRegistration with
        /// the registration id.
        /// </summary>
        private Action<string> _onCompletePushRegistartion;
        #endregion

        #region Properties
        /// <summary>
        /// Built on first access with the Plus API and the login and profile scopes; successful
        /// connections and failures are reported to Listener.
        /// </summary>
        public IGoogleApiClient GoogleApiClient
        {
            get
            {
                if (_googleApiClient == null)
                {
                    var builder = new GoogleApiClientBuilder(GardariaAndroidEnvironment.ApplicationContext);
                    _googleApiClient = builder.AddConnectionCallbacks(Listener).AddOnConnectionFailedListener(Listener).AddApi(PlusClass.Api).AddScope(PlusClass.ScopePlusLogin).AddScope(PlusClass.ScopePlusProfile).Build();
                }
                return _googleApiClient;
            }
        }

        private AndroidGameCoreEventListener Listener
        {
            get { return _androidListener ?? (_androidListener = new AndroidGameCoreEventListener(this)); }
        }
        /// <summary>
        /// Static, so every instance and the host activity share one callback manager, created on
        /// first use.
        /// </summary>
        private static ICallbackManager _callback;
        public static ICallbackManager CallbackManager
        {
            get { return _callback ?? (_callback = CallbackManagerFactory.Create()); }
        }

        /// <summary>
        /// Each read queries Play Services again and may show an error dialog; a true result also
        /// enables the push methods.
        /// </summary>
        public override bool CanRegisterPushNotificationOnDevice
        {
            get { return CheckPushServices(); }
        }

        /// <summary>
        /// Must run before AccessToken or LoginManager is used, which is why both sign-in and
        /// restore call it first.
        /// </summary>
        private void InitializeFacebook()
        {
            if (_facebookInitialized)
                return;
            FacebookSdk.SdkInitialize(GardariaAndroidEnvironment.ApplicationContext);
            LoginManager.Instance.RegisterCallback(CallbackManager, Listener);
            _facebookInitialized = true;
        }

        /// <summary>
        /// An existing Facebook token or connected Google client is reused only when forceReconnect
        /// is false; otherwise the session is dropped and login starts again. Other networks do
        /// nothing.
        /// </summary>
        public override void SignInOnDevice(SocialNetworks socialNetwork, Func<SocialNetworks, string, Task> onCompleteHandler = null, bool forceReconnect = true)
        {
            _onCompleteHandler = onCompleteHandler;
            if (socialNetwork == SocialNetworks.Facebook)
            {
                InitializeFacebook();
                var token = AccessToken.CurrentAccessToken;
                if (token != null)
                {
                    // Example: a valid token with forceReconnect true is logged out, so the login
                    // dialog shows again.
                    if (token.IsExpired || forceReconnect)
                    {
                        LoginManager.Instance.LogOut();
                    }
                    else
                    {
                        OnSignInCompleteHandler(SocialNetworks.Facebook, token.Token);
                        return;
                    }
                }
                SignInFacebook();
            }
            else if (socialNetwork == SocialNetworks.Google)
            {
                // A client that is still connecting is always disconnected, whatever
                // forceReconnect is, so the connection restarts cleanly.
                if (GoogleApiClient.IsConnecting || GoogleApiClient.IsConnected)
                {
                    if (GoogleApiClient.IsConnecting || forceReconnect)
                    {
                        GoogleApiClient.Disconnect();
                    }
                    else
                    {
                        AuthorizeGooglePlus();
                        return;
                    }
                }
                // The outcome arrives later through the Listener callbacks, not here.
                GoogleApiClient.Connect();
            }
            else if (socialNetwork == SocialNetworks.Twitter || socialNetwork == SocialNetworks.Vk)
            {
                var url = Authorization.GetExternalLoginUrl(socialNetwork, "wordhub://auth/" + socialNetwork.ToString().ToLower());
                Storage.PutBool("externalAuth", true);
                var intent = new Intent(Intent.ActionView, Uri.Parse(url));
                // OnActivityResult ignores this request code, so the login result can only come
                // back through the redirect link.
                GardariaAndroidEnvironment.Activity.StartActivityForResult(intent, RequestCodeAuthTwitterAccount);
            }
        }

        /// <summary>
        /// A null token means the login failed or was cancelled; nothing happens when no handler
        /// was given.
        /// </summary>
        private void OnSignInCompleteHandler(SocialNetworks social, string token)
        {
            if (_onCompleteHandler != null)
            {
                CommonShared.DeviceHelper.RunOnUiThread(() => _onCompleteHandler(social, token));
            }
        }

        /// <summary>
        /// Permissions come from the manifest meta-data as a comma-separated list, so
        /// "public_profile,email" becomes two entries.
        /// </summary>
        private void SignInFacebook()
        {
            var ctx = GardariaAndroidEnvironment.ApplicationContext;

            var ai = ctx.PackageManager.GetApplicationInfo(ctx.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
            var permissions = ai.MetaData.GetString("com.facebook.sdk.Permissions").Split(',');
            var manager = LoginManager.Instance;
            manager.SetDefaultAudience(manager.DefaultAudience);
            manager.SetLoginBehavior(manager.LoginBehavior);
            manager.LogInWithReadPermissions(GardariaAndroidEnvironment.Activity, permissions);
        }

        /// <summary>
        /// Signs out of every network regardless of the argument: Facebook if a token exists,
        /// Google by disconnecting, and push messaging by unregistering.
        /// </summary>
        protected override void SignOutOnDevice(SocialNetworks socialNetwork)
        {
            if (AccessToken.CurrentAccessToken != null)
            {
                LoginManager.Instance.LogOut();
            }
            GoogleApiClient.Disconnect();

            // Unregistering runs on a worker thread, and the messaging instance is disposed
            // afterwards.
            Task.Run(() =>
            {
                using (GoogleCloudMessaging gcm = GoogleCloudMessaging.GetInstance(GardariaAndroidEnvironment.ApplicationContext))
                {
                    gcm.Unregister();
                }
            });
        }

        /// <summary>
        /// Clears the cached token first. Silent mode only refreshes or reconnects quietly;
        /// otherwise the interactive Facebook login or a Google connect is started.
        /// </summary>
        protected override void RestoreSocialSessionOnDevice(SocialNetworks socialNetwork, bool silentMode = false)
        {
            if (socialNetwork == SocialNetworks.Facebook)
            {
                InitializeFacebook();
                FacebookToken = null;
                if (silentMode)
                {
                    if (AccessToken.CurrentAccessToken != null)
                    {
                        // The refresh is not awaited, so FacebookToken stays null on this path.
                        AccessToken.RefreshCurrentAccessTokenAsync();
                    }
                    return;
                }
                SignInFacebook();
            }
            else if (socialNetwork == SocialNetworks.Google)
            {
                GooglePlusToken = null;
                if (silentMode)
                {
                    GoogleApiClient.Reconnect();
                    return;
                }
                if (!GoogleApiClient.IsConnected)
                {
                    GoogleApiClient.Connect();
                }
            }
        }

        /// <summary>
        /// Because the method is async void, the caller learns the result only through onComplete.
        /// Without Play Services, onComplete receives null at once. Otherwise a REGISTER intent
        /// carrying the project number as sender is sent, and the id arrives later via
        /// FinishPushRegistration.
        /// </summary>
        protected override async void GetTokenForPushNotificationOnDevice(Action<string> onComplete)
        {
            if (_isGooglePlayAvailable)
            {
                await Task.Run(() =>
                {
                    // Stored before the service starts, so FinishPushRegistration can find it when
                    // the id arrives.
                    _onCompletePushRegistartion = onComplete;
                    var context = GardariaAndroidEnvironment.ApplicationContext;
                    var projectId = GardariaResources.Current.GetString("GoogleProjectNumber");
                    var registrationIntent = new Intent("com.google.android.c2dm.intent.REGISTER");
                    registrationIntent.SetPackage("com.google.android.gsf");
                    registrationIntent.PutExtra("app", PendingIntent.GetBroadcast(context, 0, new Intent(), 0));
                    registrationIntent.PutExtra("sender", projectId);
                    context.StartService(registrationIntent);
                });
            }
            else
            {
                onComplete?.Invoke(null);
            }
        }

        /// <summary>
        /// Play Services are checked again inside the task, and any exception from the UNREGISTER
        /// request is swallowed.
        /// </summary>
        protected override void RemovePushNotifications()
        {
            if (_isGooglePlayAvailable)
            {
                Task.Run(() =>
                {
                    var context = GardariaAndroidEnvironment.ApplicationContext;
                    var resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
                    if (resultCode != ConnectionResult.Success)
                        return;
                    try
                    {
                        var registrationIntent = new Intent("com.google.android.c2dm.intent.UNREGISTER");
                        registrationIntent.SetPackage("com.google.android.gsf");
                        registrationIntent.PutExtra("app", PendingIntent.GetBroadcast(context, 0, new Intent(), 0));
                        context.StartService(registrationIntent);
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// The host activity must forward its results here. For the Google request code, Ok retries
        /// the sign-in and Canceled reports null. Twitter results are ignored, and every other code
        /// goes to the Facebook callback manager.
        /// </summary>
        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestCodeAuthGoogleAccount)
            {
                // Ok means the user resolved the error or granted consent, so the token fetch is
                // retried on a connected client and the connection otherwise, unless one is running.
                if (resultCode == Result.Ok && GoogleApiClient.IsConnected)
                {
                    AuthorizeGooglePlus();
                }
                else if (resultCode == Result.Ok && !GoogleApiClient.IsConnecting)
                {
                    GoogleApiClient.Connect();
                }
                // A Google result that is neither Ok nor Canceled leaves the sign-in handler
                // uncalled.
                if (resultCode == Result.Canceled)
                {
                    GooglePlusToken = null;
                    OnSignInCompleteHandler(SocialNetworks.Google, null);
                }
            }
            else if (requestCode != RequestCodeAuthTwitterAccount)
            {
                CallbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            }
        }

        /// <summary>
        /// Does nothing when no push registration has been requested.
        /// </summary>
        public void FinishPushRegistration(string registrationId)
        {
            if (_onCompletePushRegistartion != null)
                _onCompletePushRegistartion(registrationId);
        }

        /// <summary>
        /// FacebookToken is cleared before the handler runs, so handlers see state that matches the
        /// null token.
        /// </summary>
        public void OnFacebookLoginFailed(FacebookException exception)
        {
            FacebookToken = null;
            OnSignInCompleteHandler(SocialNetworks.Facebook, null);
        }

        /// <summary>
        /// The token is cached in FacebookToken before the handler receives it.
        /// </summary>
        public void OnFacebookLoginSuccess(LoginResult loginResult)
        {
            FacebookToken = loginResult.AccessToken.Token;
            OnSignInCompleteHandler(SocialNetworks.Facebook, loginResult.AccessToken.Token);
        }

        /// <summary>
        /// A user-recoverable status, such as an outdated Play Services, shows the resolution
        /// dialog with request code 9000 and still returns false.
        /// </summary>
        private bool CheckPushServices()
        {
            var resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(GardariaAndroidEnvironment.ApplicationContext);
            if (resultCode != ConnectionResult.Success)
            {
                if (GooglePlayServicesUtil.IsUserRecoverableError(resultCode))
                {
                    GooglePlayServicesUtil.GetErrorDialog(resultCode, GardariaAndroidEnvironment.Activity, AndroidAuthorizationManager.RequestCodePlayServicesResolution).Show();
                }
                return false;
            }
            _isGooglePlayAvailable = true;
            return true;
        }

        /// <summary>
        /// Only failures with a resolution are handled; its result returns as
        /// RequestCodeAuthGoogleAccount, where Ok connects again. Other failures never call the
        /// sign-in handler.
        /// </summary>
        public void OnConnectionFailed(ConnectionResult result)
        {
            if (result.HasResolution)
            {
                GardariaAndroidEnvironment.Activity.StartIntentSenderForResult(result.Resolution.IntentSender, RequestCodeAuthGoogleAccount, null, 0, 0, 0);
            }
        }

        /// <summary>
        /// Requires a connected client and otherwise returns without notifying anyone. The token is
        /// fetched on a worker thread.
        /// </summary>
        internal async void AuthorizeGooglePlus()
        {
            if (!GoogleApiClient.IsConnected)
            {
                Debugger.Break();
                return;
            }
            await Task.Run(() =>
            {
                var accountName = PlusClass.AccountApi.GetAccountName(GoogleApiClient);
                string token = null;
                try
                {
                    // The scope string has the form "oauth2:" followed by the three scopes
                    // separated by spaces.
                    token = GoogleAuthUtil.GetToken(GardariaAndroidEnvironment.Activity, accountName, "oauth2:" + Scopes.PlusLogin + " " + Scopes.PlusMe + " " + Scopes.Email);
                }
                catch (UserRecoverableAuthException e)
                {
                    // The user must grant consent first; the result returns with
                    // RequestCodeAuthGoogleAccount and retries.
                    GardariaAndroidEnvironment.Activity.StartActivityForResult(e.Intent, RequestCodeAuthGoogleAccount);
                    return;
                }
                catch (Exception ex)
                {
                    // Any failure that is not a consent request ends the sign-in with a null
                    // token.
                    GooglePlusToken = null;
                    OnSignInCompleteHandler(SocialNetworks.Google, null);
                    return;
                }
                GooglePlusToken = token;
                OnSignInCompleteHandler(SocialNetworks.Google, token);
            });
        }
        #endregion
    }
}
