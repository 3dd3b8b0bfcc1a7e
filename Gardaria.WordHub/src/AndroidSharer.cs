/*
 * Sends game content to Android share targets: a plain-text chooser, the Twitter app or a browser,
 * Facebook share and game-request dialogs, Google+ share, email and store pages. Outcomes reach
 * the base Sharer through OnSharingCompleted. Twitter reports at once. Google+ reports when the
 * host activity forwards OnActivityResult with RequestCodeGoogleSharing. Facebook reports through
 * FacebookCallback objects registered on the static callback manager of
 * AndroidAuthorizationManager, which feeds that manager its activity results. A Google+ tag waits
 * in _lastTag until its result returns.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Plus;
using Android.Runtime;
using Gardaria.Common.Devices;
using Gardaria.Core;
using Gardaria.Connect.Responses;
using Gardaria.Common.Enums;
using Gardaria.Games.WordHub.Droid.PlatformSpecific;
using Gardaria.Games.Shared;
using Android.Net;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Facebook.Share.Model;
using Gardaria.WordHub.Common;
using Debugger = System.Diagnostics.Debugger;
using Xamarin.Facebook.Share.Widget;
using Xamarin.Facebook;
using Gardaria.Connect;
using Java.Lang;
using Uri = Android.Net.Uri;

namespace Gardaria
{
    [System.Diagnostics.DebuggerDisplay("AndroidGameCore = {_debugInfo}")]
    public class AndroidSharer : Sharer
    {
        #region Fields
        /// <summary>
        /// Holds only the latest Google+ tag, so a second share started before the first result
        /// arrives makes both results report the second tag.
        /// </summary>
        private string _lastTag;
        #endregion

        #region Constructors
        public AndroidSharer()
        {
        }

        /// <summary>
        /// Both arguments are ignored; the constructor only supplies the (IntPtr,
        /// JniHandleOwnership) signature.
        /// </summary>
        protected AndroidSharer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }
        #endregion

        #region Properties
        #endregion

        #region Methods
        /// <summary>
        /// The URL, when present, is appended to the message after a space since plain text has one
        /// body.
        /// </summary>
        protected override async void ShareOnDevice(string message, string url)
        {
            // The intent is built and started inside Task.Run, and the method is async void, so
            // callers can't await it and exceptions don't return to them.
            await Task.Run(() =>
            {
                var intent = new Intent(Intent.ActionSend);
                intent.SetType("text/plain");
                intent.PutExtra(Intent.ExtraSubject, GardariaResources.Current.GetString("sharing_caption"));
                if (!string.IsNullOrWhiteSpace(url))
                {
                    // A null or whitespace-only url adds nothing, so no trailing space appears;
                    // otherwise the text is message, one space, url.
                    message += " " + url;
                }
                intent.PutExtra(Intent.ExtraText, message);
                GardariaAndroidEnvironment.Activity.StartActivity(Intent.CreateChooser(intent, "Sharing"));
            });
        }

        protected override void TweetOnDevice(string message, string url)
        {
            var tweetIntent = new Intent(Intent.ActionSend);
            // The url is appended without any check here, so a null url leaves the message
            // followed by a single space.
            tweetIntent.PutExtra(Intent.ExtraText, message + " " + url);
            tweetIntent.SetType("text/plain");

            // Sends straight to the Twitter app's activity if installed; otherwise opens the tweet
            // URL built from the message in a browser.
            IList<ResolveInfo> matches = GardariaAndroidEnvironment.Activity.PackageManager.QueryIntentActivities(tweetIntent, PackageInfoFlags.MatchDefaultOnly);
            bool handled = false;
            foreach (var info in matches)
            {
                // This is a prefix match, and only the first matching activity is targeted because
                // the loop breaks on it.
                if (info.ActivityInfo.PackageName.StartsWith("com.twitter.android"))
                {
                    tweetIntent.SetClassName(info.ActivityInfo.PackageName, info.ActivityInfo.Name);
                    handled = true;
                    break;
                }
            }
            if (handled)
            {
                //фигачим через приложение

                GardariaAndroidEnvironment.Activity.StartActivity(tweetIntent);
            }
            else
            {
                // The browser fallback formats the resource with the message alone; the url
                // argument is not passed to it.
                var tweetUrl = GardariaResources.Current.GetString("twitter_tweet_url", message);

                var intent = new Intent(Intent.ActionView);
                intent.SetData(Uri.Parse(tweetUrl));
                GardariaAndroidEnvironment.Activity.StartActivity(intent);
            }
            // Reported as successful once the intent starts; whether the tweet was posted is
            // unknown.
            OnSharingCompleted(SocialNetworks.Twitter, true);
        }

        protected override void FacebookPostOnDevice(string message, string url)
        {
            var dialog = new ShareDialog(GardariaAndroidEnvironment.Activity);
            var builder = new ShareLinkContent.Builder();
            if (!string.IsNullOrWhiteSpace(url))
            {
                builder.SetContentUrl(Uri.Parse(url));
            }
            builder.SetContentTitle(GardariaResources.Current.GetString("sharing_caption"));
            builder.SetContentDescription(message);
            builder.SetImageUrl(Uri.Parse(GardariaResources.Current.GetString("game_image_url")));
            var content = builder.Build();
            // A null tag is passed, so share-dialog results report no tag.
            dialog.RegisterCallback(AndroidAuthorizationManager.CallbackManager, FacebookCallback<Xamarin.Facebook.Share.SharerResult>.Create(this, null));
            // When the dialog cannot show, nothing is reported back to the sharer.
            if (dialog.CanShow(content, ShareDialog.Mode.Automatic))
            {
                dialog.Show(content, ShareDialog.Mode.Automatic);
            }
        }

        protected override void GooglePostOnDevice(string message, string url, string recipientId, string recipientName, string tag)
        {
            var activity = GardariaAndroidEnvironment.Activity;
            var builder = new PlusShare.Builder(activity);
            // The same url serves as content link and call-to-action target; with no current
            // player the action data is just "invitingUser=" since the null id concatenates as
            // empty.
            builder.SetType("text/plain")
                .SetText(message)
                .SetContentUrl(Uri.Parse(url))
                .AddCallToAction(GardariaResources.Current.GetString("games_play"), Uri.Parse(url), "invitingUser=" + Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Id);

            if (Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo != null)
            {
                // Set only when a player is known, unlike the call-to-action above, which always
                // carries the prefix.
                builder.SetContentDeepLinkId("invitingUser=" + Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo?.Id);
            }
            if (!string.IsNullOrWhiteSpace(recipientId))
            {
                // A single recipient is attached only when an id is given; recipientName goes with
                // it.
                builder.SetRecipients(new List<Android.Gms.Plus.Model.People.IPerson> { PlusShare.CreatePerson(recipientId, recipientName) });
            }

            var intent = builder.Intent;

            // Kept so OnActivityResult can report the tag, since the share result carries none.
            _lastTag = tag;
            activity.StartActivityForResult(intent, AndroidAuthorizationManager.RequestCodeGoogleSharing);
        }

        public override void SendEmail(string to, string subject, string text)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("message/rfc822");
            // ExtraEmail expects an array, so the one address is wrapped; the message/rfc822 type
            // limits the chooser to mail handlers.
            intent.PutExtra(Intent.ExtraEmail, new[] { to });
            intent.PutExtra(Intent.ExtraSubject, subject);
            intent.PutExtra(Intent.ExtraText, text);
            try
            {
                // Any failure to start the chooser is swallowed, so the caller gets no signal
                // either way.
                GardariaAndroidEnvironment.Activity.StartActivity(Intent.CreateChooser(intent, "Send email"));
            }
            catch
            {
            }
        }

        protected override void SendFacebookRequestOnDevice(string socialId, string title, string message, string invitedFriend)
        {
            var dialog = new GameRequestDialog(GardariaAndroidEnvironment.Activity);
            // The invited friend becomes the callback tag, so request results report which friend
            // was invited.
            dialog.RegisterCallback(AndroidAuthorizationManager.CallbackManager, FacebookCallback<GameRequestDialog.Result>.Create(this, invitedFriend));
            // CurrentPlayerInfo is dereferenced without a null check, so a player must be signed
            // in before this is called.
            GameRequestContent content = new GameRequestContent.Builder()
                .SetMessage(message)
                .SetTitle(title)
                .SetTo(socialId)
                .SetData("{\"invitingUser\": " + Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo.Id + " }")
                .Build();
            dialog.Show(content);
        }

        public override void OpenAppInStore(AppEnum app)
        {
            var url = PlatformConfiguration.GetAppStoreUrl(app);
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Uri.Parse(url));
            // NewTask is required because the application context, not an activity, starts it.
            intent.AddFlags(ActivityFlags.NewTask);
            GardariaAndroidEnvironment.ApplicationContext.StartActivity(intent);
        }

        public void OnActivityResult(int requestCode, Android.App.Result result, Intent data)
        {
            if (requestCode == AndroidAuthorizationManager.RequestCodeGoogleSharing)
            {
                // Every result except Canceled counts as success; other request codes are left to
                // other handlers.
                OnSharingCompleted(SocialNetworks.Google, result != Android.App.Result.Canceled, _lastTag);
            }
        }
        #region FacebookCallback

        /// <summary>
        /// Static fields exist once per closed generic type, so callbacks for SharerResult and
        /// GameRequestDialog.Result each keep their own _tag. OnSuccess never reads the result
        /// object.
        /// </summary>
        public class FacebookCallback<T> : Java.Lang.Object, IFacebookCallback where T : Java.Lang.Object
        {
            /// <summary>
            /// The tag is static and shared by every instance, so the latest Create call sets the
            /// tag for all pending callbacks.
            /// </summary>
            private static string _tag;
            private readonly Sharer _sharer;

            /// <summary>
            /// Private, so instances come only from Create, which also sets the tag.
            /// </summary>
            private FacebookCallback(Sharer sharer)
            {
                _sharer = sharer;
            }

            public void OnCancel()
            {
                // Cancel reports null rather than false, separating a cancelled share from a
                // failed one.
                _sharer?.OnSharingCompleted(SocialNetworks.Facebook, null, _tag);
            }

            public void OnError(FacebookException error)
            {
                // The exception detail is dropped; only false is reported.
                _sharer?.OnSharingCompleted(SocialNetworks.Facebook, false, _tag);
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                _sharer?.OnSharingCompleted(SocialNetworks.Facebook, true, _tag);
            }

            public static IFacebookCallback Create(Sharer sharer, string tag)
            {
                var result = new FacebookCallback<T>(sharer);
                // Assigned after construction, so it also changes the tag that earlier instances
                // of this same T report.
                _tag = tag;
                return result;
            }
        }
        #endregion
        #endregion
    }
}
