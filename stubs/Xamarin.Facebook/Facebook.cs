// Stand-in for the Facebook Android SDK (Xamarin.Facebook): SDK start-up, app events, the callback manager, access
// token and login. Logging in opens the SDK's login activity, which answers Ok with the token "test-<id>" (id from
// GARDARIA_SOCIAL_USER, default "player") that the game-server stand-in accepts; the result reaches the app's
// OnActivityResult, which hands it to the callback manager, which calls the registered callback.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidHost;

namespace Xamarin.Facebook
{
    public static class FacebookSdk { public static void SdkInitialize(Context context) { } }

    public interface IFacebookCallback : IJavaObject
    {
        void OnCancel();
        void OnError(FacebookException error);
        void OnSuccess(Java.Lang.Object result);
    }

    public interface ICallbackManager : IJavaObject { bool OnActivityResult(int requestCode, int resultCode, Intent data); }

    public static class CallbackManagerFactory { public static ICallbackManager Create() => new CallbackManager(); }

    // Keeps one handler per request code; a later registration for a code replaces the earlier one.
    internal sealed class CallbackManager : Java.Lang.Object, ICallbackManager
    {
        internal const int LoginCode = 0xface, ShareCode = 0xface + 1, GameRequestCode = 0xface + 2;
        readonly Dictionary<int, Action<Result, Intent>> _handlers = new Dictionary<int, Action<Result, Intent>>();
        internal static void Register(ICallbackManager manager, int code, Action<Result, Intent> handler)
        {
            if (manager is CallbackManager m) m._handlers[code] = handler;
        }
        public bool OnActivityResult(int requestCode, int resultCode, Intent data)
        {
            if (!_handlers.TryGetValue(requestCode, out var h)) return false;
            h((Result)resultCode, data);
            return true;
        }
        // Answers a dialog's result: Ok is success with the given result, Canceled is a cancel.
        internal static void Answer(IFacebookCallback cb, Result code, Java.Lang.Object result)
        {
            if (cb == null) return;
            if (code == Result.Ok) cb.OnSuccess(result);
            else cb.OnCancel();
        }
    }

    // The SDK's own activity: it shows what is shared (printed as "share: ...") or logs the device's user in, and
    // returns Ok at once.
    internal sealed class FacebookActivity : Activity
    {
        internal const string ExtraShare = "facebook.share", ExtraToken = "facebook.token";
        internal static void Start(Activity from, int requestCode, string share)
        {
            var intent = new Intent(from, typeof(FacebookActivity));
            if (share != null) intent.PutExtra(ExtraShare, share);
            from.StartActivityForResult(intent, requestCode);
        }
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var share = Intent.GetStringExtra(ExtraShare);
            if (share != null) Platform.Emit("share", share);
            var user = Environment.GetEnvironmentVariable("GARDARIA_SOCIAL_USER");
            SetResult(Result.Ok, new Intent().PutExtra(ExtraToken, "test-" + (string.IsNullOrEmpty(user) ? "player" : user)));
            Finish();
        }
    }

    public class FacebookException : Java.Lang.RuntimeException { public FacebookException(string message) : base(message) { } }

    public class AccessToken : Java.Lang.Object
    {
        internal AccessToken(string token) { Token = token; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public static void RefreshCurrentAccessTokenAsync() { }
        public string Token { get; }
        public bool IsExpired => false;
    }
}

namespace Xamarin.Facebook.Login
{
    public enum DefaultAudience { OnlyMe, Friends, Everyone }
    public enum LoginBehavior { NativeWithFallback, NativeOnly, WebOnly }

    public class LoginResult : Java.Lang.Object
    {
        internal LoginResult(AccessToken token) { AccessToken = token; }
        public AccessToken AccessToken { get; }
    }

    public class LoginManager : Java.Lang.Object
    {
        public static LoginManager Instance { get; } = new LoginManager();
        public DefaultAudience DefaultAudience { get; private set; } = DefaultAudience.Friends;
        public LoginBehavior LoginBehavior { get; private set; } = LoginBehavior.NativeWithFallback;
        public LoginManager SetDefaultAudience(DefaultAudience audience) { DefaultAudience = audience; return this; }
        public LoginManager SetLoginBehavior(LoginBehavior behavior) { LoginBehavior = behavior; return this; }
        public void LogOut() { AccessToken.CurrentAccessToken = null; }
        public void LogInWithReadPermissions(Activity activity, ICollection<string> permissions) => FacebookActivity.Start(activity, CallbackManager.LoginCode, null);

        public void RegisterCallback(ICallbackManager manager, IFacebookCallback callback)
        {
            CallbackManager.Register(manager, CallbackManager.LoginCode, (code, data) =>
            {
                var token = data?.GetStringExtra(FacebookActivity.ExtraToken);
                if (code != Result.Ok || token == null) { callback.OnCancel(); return; }
                AccessToken.CurrentAccessToken = new AccessToken(token);
                callback.OnSuccess(new LoginResult(AccessToken.CurrentAccessToken));
            });
        }
    }
}

namespace Xamarin.Facebook.AppEvents
{
    public static class AppEventsLogger
    {
        public static void ActivateApp(Context context) { }
        public static void DeactivateApp(Context context) { }
    }
}
