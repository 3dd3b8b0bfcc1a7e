// Stand-in for Google Play Services (Android.Gms.Common, .Common.Apis, .Auth, .Gcm): services are available; the
// API client connects asynchronously on the UI thread and calls OnConnected; the auth token of an account is
// "test-<name>", the form the game-server stand-in accepts; GCM unregistering has nothing to do.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Gms.Common.Apis;
using AndroidHost;

namespace Android.Gms.Common
{
    public static class GooglePlayServicesUtil
    {
        /// <summary>
        /// Always answers Success, whereas the real check returns an error code when Play services
        /// are missing, outdated or disabled on the device.
        /// </summary>
        public static int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public static bool IsUserRecoverableError(int errorCode) => errorCode != ConnectionResult.Success;
        public static Dialog GetErrorDialog(int errorCode, Activity activity, int requestCode) => new AlertDialog.Builder(activity).SetMessage("Google Play services error " + errorCode).Create();
    }

    public sealed class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        internal ConnectionResult(PendingIntent resolution) { Resolution = resolution; }
        public bool HasResolution => Resolution != null;
        public PendingIntent Resolution { get; }
    }

    public interface IGooglePlayServicesClientOnConnectionFailedListener : IJavaObject { void OnConnectionFailed(ConnectionResult result); }

    public static class Scopes
    {
        public const string PlusLogin = "https://www.googleapis.com/auth/plus.login", PlusMe = "https://www.googleapis.com/auth/plus.me", Email = "email";
    }
}

namespace Android.Gms.Common.Apis
{
    public interface IGoogleApiClientConnectionCallbacks : IJavaObject
    {
        void OnConnected(Bundle connectionHint);
        void OnConnectionSuspended(int cause);
    }

    public interface IGoogleApiClientOnConnectionFailedListener : IJavaObject { void OnConnectionFailed(ConnectionResult result); }

    public sealed class Api : Java.Lang.Object { internal Api(string name) { Name = name; } internal string Name { get; } }
    public sealed class Scope : Java.Lang.Object { public Scope(string uri) { Uri = uri; } internal string Uri { get; } }

    public interface IGoogleApiClient : IJavaObject
    {
        bool IsConnected { get; }
        bool IsConnecting { get; }
        void Connect();
        void Disconnect();
        void Reconnect();
    }

    public class GoogleApiClientBuilder : Java.Lang.Object
    {
        readonly GoogleApiClient _client = new GoogleApiClient();
        public GoogleApiClientBuilder(Context context) { }
        public GoogleApiClientBuilder AddConnectionCallbacks(IGoogleApiClientConnectionCallbacks callbacks) { _client.Callbacks.Add(callbacks); return this; }
        /// <summary>
        /// The listener is dropped, so no failure is ever reported to it; the real builder
        /// registers it for failed connections.
        /// </summary>
        public GoogleApiClientBuilder AddOnConnectionFailedListener(IGoogleApiClientOnConnectionFailedListener listener) => this;
        public GoogleApiClientBuilder AddApi(Api api) => this;
        public GoogleApiClientBuilder AddScope(Scope scope) => this;
        public IGoogleApiClient Build() => _client;
    }

    // Connecting completes on the UI thread after the caller returns; a disconnect drops a pending connect.
    public sealed class GoogleApiClient : Java.Lang.Object, IGoogleApiClient
    {
        internal GoogleApiClient() { }
        // The newer builder form, as MobiDic calls it.
        public class Builder : Java.Lang.Object
        {
            readonly GoogleApiClientBuilder _builder;
            public Builder(Context context) { _builder = new GoogleApiClientBuilder(context); }
            public Builder AddApi(Api api) { _builder.AddApi(api); return this; }
            public GoogleApiClient Build() => (GoogleApiClient)_builder.Build();
        }
        internal readonly List<IGoogleApiClientConnectionCallbacks> Callbacks = new List<IGoogleApiClientConnectionCallbacks>();
        int _attempt;
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        /// <summary>
        /// Connecting here always ends in OnConnected with a null hint; the real client may fail
        /// instead and then notify the failure listeners.
        /// </summary>
        public void Connect()
        {
            if (IsConnected || IsConnecting) return;
            IsConnecting = true;
            int attempt = ++_attempt;
            Platform.Post(() =>
            {
                if (attempt != _attempt) return;
                IsConnecting = false;
                IsConnected = true;
                foreach (var c in Callbacks.ToArray()) c.OnConnected(null);
            });
        }
        public void Disconnect() { _attempt++; IsConnecting = IsConnected = false; }
        public void Reconnect() { Disconnect(); Connect(); }
    }

    internal static class Device
    {
        // The Google account signed in on the device: "<GARDARIA_SOCIAL_USER or player>@example.com".
        internal static string AccountName
        {
            get { var u = Environment.GetEnvironmentVariable("GARDARIA_SOCIAL_USER"); return (string.IsNullOrEmpty(u) ? "player" : u) + "@example.com"; }
        }
    }
}

namespace Android.Gms.Auth
{
    public static class GoogleAuthUtil
    {
        /// <summary>
        /// The token is made from the part of the account name before '@' with no network call, and
        /// UserRecoverableAuthException is never thrown, which the real method can do.
        /// </summary>
        public static string GetToken(Context context, string accountName, string scope)
        {
            if (string.IsNullOrEmpty(accountName)) throw new ArgumentException("no account");
            return "test-" + accountName.Split('@')[0];
        }
    }

    public class UserRecoverableAuthException : Java.Lang.Exception
    {
        public UserRecoverableAuthException(string message, Intent intent) : base(message) { Intent = intent; }
        public Intent Intent { get; }
    }
}

namespace Android.Gms.Gcm
{
    public sealed class GoogleCloudMessaging : Java.Lang.Object
    {
        GoogleCloudMessaging() { }
        public static GoogleCloudMessaging GetInstance(Context context) => new GoogleCloudMessaging();
        /// <summary>
        /// Does nothing, where the real call unregisters the app from GCM over the network.
        /// </summary>
        public void Unregister() { }
    }
}
