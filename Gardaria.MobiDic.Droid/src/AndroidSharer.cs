/*
 * Sends share, e-mail, tweet and store-link requests from the shared sharing API as Android
 * intents, each started from the Activity given to the constructor. Plain text and e-mail go
 * through a system chooser. A tweet goes straight to an installed Twitter app if one is found, or
 * else to a web tweet page. Store links try the Play Store market scheme first and fall back to a
 * web store page in the browser. The Activity is the only state kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Gardaria.Core;
using Gardaria.MobiDic.Localization;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Activity = Android.App.Activity;

namespace Gardaria
{
    [DebuggerDisplay ("AndroidGameCore = {_debugInfo}")]
    public class AndroidSharer : Sharer
    {
        /// <summary>
        /// Every intent is started from this activity, so the sharer is tied to that activity's
        /// lifetime.
        /// </summary>
        private readonly Activity _activity;

        public AndroidSharer (Activity _activity)
        {
            this._activity = _activity;
        }

        /// <summary>
        /// Runs on a thread-pool task and returns to the caller at the first await, so callers
        /// never see when it finishes or whether it failed. Any exception from building or starting
        /// the chooser is swallowed.
        /// </summary>
        protected override async void ShareOnDevice (string message, string chooserTitle)
        {
            await Task.Run (
                delegate
                {
                    try
                    {
                        Intent intent = new Intent (Intent.ActionSend);
                        intent.SetType ("text/plain");
                        intent.PutExtra (Intent.ExtraText, message);
                        // Wrapping the intent in a chooser makes the user pick the target app each
                        // time instead of reusing a saved default.
                        _activity.StartActivity (Intent.CreateChooser (intent, chooserTitle));
                    }
                    catch
                    {
                    }
                });
        }

        protected override void TweetOnDevice (string message, string url)
        {
            Intent intent = new Intent (Intent.ActionSend);
            intent.PutExtra (Intent.ExtraText, message);
            intent.SetType ("text/plain");
            // MatchDefaultOnly keeps only activities that accept the default category, which are
            // the ones StartActivity could launch with this implicit intent.
            IList<ResolveInfo> matches = _activity.PackageManager.QueryIntentActivities (intent, PackageInfoFlags.MatchDefaultOnly);
            bool intentFound = false;
            foreach (ResolveInfo info in matches)
            {
                // This is a prefix match on the package name. The first match wins, and its exact
                // activity is set on the intent so no chooser appears.
                if (info.ActivityInfo.PackageName.StartsWith ("com.twitter.android"))
                {
                    intent.SetClassName (info.ActivityInfo.PackageName, info.ActivityInfo.Name);
                    intentFound = true;
                    break;
                }
            }

            if (intentFound)
            {
                _activity.StartActivity (intent);
                return;
            }

            // Without the app, the message is passed to the localizer under the twitter_tweet_url
            // key to build a web URL, which is opened by whatever handles ACTION_VIEW.
            string tweetURL = GardariaLocalizer.GetString ("twitter_tweet_url", message);
            Intent webIntent = new Intent (Intent.ActionView);
            webIntent.SetData (Android.Net.Uri.Parse (tweetURL));
            _activity.StartActivity (webIntent);
        }

        protected void FacebookPostOnDevice0 (string message, string url)
        {
        }

        protected override void FacebookPostOnDevice (string message, string url)
        {
        }

        /// <summary>
        /// The message/rfc822 type narrows the chooser to mail apps. The recipient goes in as a
        /// one-element array because EXTRA_EMAIL takes a string array. Failures to start are only
        /// written to debug output.
        /// </summary>
        public override void SendEmail (string to, string subject, string text, string chooserTitle)
        {
            Intent intent = new Intent (Intent.ActionSend);
            intent.SetType ("message/rfc822");
            intent.PutExtra (Intent.ExtraEmail, new [] { to });
            intent.PutExtra (Intent.ExtraSubject, subject);
            intent.PutExtra (Intent.ExtraText, text);

            try
            {
                _activity.StartActivity (Intent.CreateChooser (intent, chooserTitle));
            }
            catch (Exception exc)
            {
                Debug.WriteLine (exc.Message);
            }
        }

        /// <summary>
        /// A null id means this app's own package, so OpenAppInStore(null) opens its own store
        /// page. If no activity handles the market: scheme, the ActivityNotFoundException switches
        /// to the web store URL with the same id and logs an error.
        /// </summary>
        public override void OpenAppInStore (string id)
        {
            if (id == null)
                id = _activity.ApplicationContext.PackageName;
            var intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("market://details?id=" + id));
            try
            {
                _activity.StartActivity (intent);
            }
            catch (ActivityNotFoundException)
            {
                var browserIntent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("http://play.google.com/store/apps/details?id=" + id));
                _activity.StartActivity (browserIntent);
                Commons.Log.Logger.Error ("Can't open market link");
            }
        }

        /// <summary>
        /// Uses the same market-then-web fallback as OpenAppInStore, but for a store search by
        /// publisher. Both URLs carry the same query, already URL-encoded.
        /// </summary>
        public override void OpenRecommendedAppsInStore ()
        {
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse ("market://search?q=pub:LordaNor.com+%E2%80%93+Gardaria"));
            try
            {
                _activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                var browserIntent = new Intent (Intent.ActionView, Android.Net.Uri.Parse ("https://play.google.com/store/search?q=pub:LordaNor.com+%E2%80%93+Gardaria"));
                _activity.StartActivity (browserIntent);
                Commons.Log.Logger.Error ("Can't open recommended apps market link");
            }
        }
    }
}
