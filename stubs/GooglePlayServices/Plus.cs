// Stand-in for Google Play Services Plus (Android.Gms.Plus): the Plus API of the client, the account name, and
// sharing. A PlusShare intent opens the share activity, which prints what would be shared ("share: google <text>
// <url>", with " to <id>" for a recipient) and answers Ok to the app's OnActivityResult.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Plus.Model.People;
using Android.Runtime;
using AndroidHost;
using Uri = Android.Net.Uri;

namespace Android.Gms.Plus.Model.People
{
    public interface IPerson : IJavaObject { string Id { get; } }
}

namespace Android.Gms.Plus
{
    public static class PlusClass
    {
        public static Api Api { get; } = new Api("Plus.API");
        public static Scope ScopePlusLogin { get; } = new Scope(Common.Scopes.PlusLogin);
        public static Scope ScopePlusProfile { get; } = new Scope(Common.Scopes.PlusMe);
        public static PlusAccount AccountApi { get; } = new PlusAccount();
    }

    public sealed class PlusAccount : Java.Lang.Object
    {
        internal PlusAccount() { }
        public string GetAccountName(IGoogleApiClient client)
        {
            if (client == null || !client.IsConnected) throw new Java.Lang.RuntimeException("GoogleApiClient is not connected");
            return Device.AccountName;
        }
    }

    public static class PlusShare
    {
        sealed class Person : Java.Lang.Object, IPerson { public string Id { get; set; } }
        /// <summary>
        /// Only the id is kept and the display name is ignored, unlike the real person object,
        /// which carries both.
        /// </summary>
        public static IPerson CreatePerson(string id, string displayName) => new Person { Id = id };

        public class Builder : Java.Lang.Object
        {
            readonly Intent _intent;
            public Builder(Activity activity) { _intent = new Intent(activity, typeof(PlusShareActivity)).SetAction(Intent.ActionSend); }
            public Builder SetType(string type) { _intent.SetType(type); return this; }
            public Builder SetText(string text) { _intent.PutExtra(Intent.ExtraText, text); return this; }
            public Builder SetContentUrl(Uri url) { _intent.PutExtra(PlusShareActivity.ExtraUrl, url?.ToString()); return this; }
            /// <summary>
            /// Both this call and SetContentDeepLinkId are ignored, so the intent carries no
            /// call-to-action or deep link, which the real builder adds.
            /// </summary>
            public Builder AddCallToAction(string label, Uri uri, string deepLinkId) => this;
            public Builder SetContentDeepLinkId(string deepLinkId) => this;
            public Builder SetRecipients(IList<IPerson> recipients) { _intent.PutExtra(PlusShareActivity.ExtraTo, recipients.Select(p => p.Id).ToArray()); return this; }
            public Intent Intent => new Intent(_intent);
        }
    }

    internal sealed class PlusShareActivity : Activity
    {
        internal const string ExtraUrl = "plus.url", ExtraTo = "plus.to";
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var to = Intent.GetStringArrayExtra(ExtraTo);
            Platform.Emit("share", ("google " + Intent.GetStringExtra(Intent.ExtraText) + " " + Intent.GetStringExtra(ExtraUrl)).TrimEnd()
                + (to != null && to.Length > 0 ? " to " + string.Join(",", to) : ""));
            SetResult(Result.Ok);
            Finish();
        }
    }
}
