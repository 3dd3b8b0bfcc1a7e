// Stand-in for the Facebook Android SDK (Xamarin.Facebook): sharing. The share and game-request dialogs open the
// SDK's activity, which prints what would be shared ("share: facebook <text> <url>", "share: facebook-request
// <to> <message>") and answers Ok; the callback registered for the dialog then gets OnSuccess.
using Android.App;
using Android.Net;

namespace Xamarin.Facebook.Share
{
    /// <summary>
    /// A share result with no fields: the SDK's SharerResult carries the id of the created post,
    /// which this stub never supplies.
    /// </summary>
    public class SharerResult : Java.Lang.Object { }
}

namespace Xamarin.Facebook.Share.Model
{
    public class ShareLinkContent : Java.Lang.Object
    {
        public Uri ContentUrl { get; private set; }
        public string ContentTitle { get; private set; }
        public string ContentDescription { get; private set; }
        public Uri ImageUrl { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly ShareLinkContent _c = new ShareLinkContent();
            public Builder SetContentUrl(Uri url) { _c.ContentUrl = url; return this; }
            public Builder SetContentTitle(string title) { _c.ContentTitle = title; return this; }
            public Builder SetContentDescription(string description) { _c.ContentDescription = description; return this; }
            public Builder SetImageUrl(Uri url) { _c.ImageUrl = url; return this; }
            public ShareLinkContent Build() => _c;
        }
    }

    public class GameRequestContent : Java.Lang.Object
    {
        public string Message { get; private set; }
        public string Title { get; private set; }
        public string To { get; private set; }
        public string Data { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly GameRequestContent _c = new GameRequestContent();
            public Builder SetMessage(string message) { _c.Message = message; return this; }
            public Builder SetTitle(string title) { _c.Title = title; return this; }
            public Builder SetTo(string to) { _c.To = to; return this; }
            public Builder SetData(string data) { _c.Data = data; return this; }
            public GameRequestContent Build() => _c;
        }
    }
}

namespace Xamarin.Facebook.Share.Widget
{
    using Xamarin.Facebook.Share.Model;

    public class ShareDialog : Java.Lang.Object
    {
        public enum Mode { Automatic, Native, Web, Feed }
        readonly Activity _activity;
        public ShareDialog(Activity activity) { _activity = activity; }
        public void RegisterCallback(ICallbackManager manager, IFacebookCallback callback) =>
            CallbackManager.Register(manager, CallbackManager.ShareCode, (code, data) => CallbackManager.Answer(callback, code, new SharerResult()));
        /// <summary>
        /// Any non-null content counts as showable in every mode here, unlike the SDK, which checks
        /// whether the chosen mode can show that content.
        /// </summary>
        public bool CanShow(ShareLinkContent content, Mode mode) => content != null;
        public void Show(ShareLinkContent content, Mode mode) =>
            FacebookActivity.Start(_activity, CallbackManager.ShareCode, ("facebook " + content.ContentDescription + " " + content.ContentUrl).TrimEnd());
    }

    public class GameRequestDialog : Java.Lang.Object
    {
        /// <summary>
        /// Empty in this stub; the SDK's result carries the request id and its recipients.
        /// </summary>
        public class Result : Java.Lang.Object { }
        readonly Activity _activity;
        public GameRequestDialog(Activity activity) { _activity = activity; }
        public void RegisterCallback(ICallbackManager manager, IFacebookCallback callback) =>
            CallbackManager.Register(manager, CallbackManager.GameRequestCode, (code, data) => CallbackManager.Answer(callback, code, new Result()));
        public void Show(GameRequestContent content) =>
            FacebookActivity.Start(_activity, CallbackManager.GameRequestCode, "facebook-request " + content.To + " " + content.Message);
    }
}
