/*
 * Hands text, tweets, e-mails and store links to other Android apps through intents, each launched
 * from the activity given to the constructor. Sharing and e-mail go through a system chooser and
 * swallow any failure. The tweet path targets an installed app directly or falls back to a web
 * URL. Both store methods try a market: link first and open a Play Store web page when no activity
 * can handle it.
 */
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Gardaria.Commons.Log;
using Gardaria.Core;
using Gardaria.MobileBook.Localization;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Uri = Android.Net.Uri;
using Android;
using Android.Telephony;
using Android.Media;
using System.Collections.Generic;
using Gardaria.MobileBook.CommonShared;

namespace Gardaria
{
    [DebuggerDisplay("AndroidGameCore = {_debugInfo}")]
    public class AndroidSharer : Sharer
    {
        private readonly Android.App.Activity _activity;

        public AndroidSharer(Android.App.Activity _activity)
        {
            this._activity = _activity;
        }

        /// <summary>
        /// The whole intent build and launch runs on a thread-pool task, and the empty catch drops
        /// any exception, so a failed share leaves no trace for the caller.
        /// </summary>
        protected override async void ShareOnDevice(string message, string chooserTitle)
        {
            await Task.Run(() =>
            {
                try
                {

                    var shareIntent = new Intent(Android.Content.Intent.ActionSend);
                    shareIntent.SetType("text/plain");
                    shareIntent.PutExtra(Android.Content.Intent.ExtraText, message);

                    // CreateChooser wraps the send intent so the user picks the target app under
                    // chooserTitle instead of a default being used.
                    _activity.StartActivity(Android.Content.Intent.CreateChooser(shareIntent, chooserTitle));
                }
                catch { }
            });
        }

        protected override void TweetOnDevice(string message, string url)
        {
            var tweetIntent = new Intent(Android.Content.Intent.ActionSend);
            tweetIntent.PutExtra(Android.Content.Intent.ExtraText, message);
            tweetIntent.SetType("text/plain");

            // MatchDefaultOnly limits the list to activities that accept the default category, the
            // same set a plain StartActivity could reach.
            IList<ResolveInfo> resolveInfoList = _activity.PackageManager.QueryIntentActivities(tweetIntent, PackageInfoFlags.MatchDefaultOnly);
            bool twitterSuccess = false;
            foreach (var resolveInfo in resolveInfoList)
            {
                // The first package whose name starts with this prefix wins, and the intent is
                // pinned to that exact activity, which skips any chooser.
                if (resolveInfo.ActivityInfo.PackageName.StartsWith("com.twitter.android"))
                {
                    tweetIntent.SetClassName(resolveInfo.ActivityInfo.PackageName, resolveInfo.ActivityInfo.Name);
                    twitterSuccess = true;
                    break;
                }
            }

            if (twitterSuccess)
            {
                _activity.StartActivity(tweetIntent);
            }
            else
            {
                // With no match, the localized "twitter_tweet_url" template is filled with the
                // message and opened as a view intent.
                string uri = GardariaLocalizer.GetString("twitter_tweet_url", message);
                var intent = new Intent(Intent.ActionView);
                intent.SetData(Uri.Parse(uri));
                _activity.StartActivity(intent);
            }
        }

        protected void FacebookPostOnDevice0(string message, string url)
        {
        }

        protected override void FacebookPostOnDevice(string message, string url)
        {
        }

        public override void SendEmail(string to, string subject, string text, string chooserTitle)
        {
            var emailIntent = new Intent(Android.Content.Intent.ActionSend);
            // The message/rfc822 type steers the chooser toward mail apps; ExtraEmail takes an
            // array, so the single recipient is wrapped in one.
            emailIntent.SetType("message/rfc822");
            emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new string[] { to });
            emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, subject);
            emailIntent.PutExtra(Android.Content.Intent.ExtraText, text);

            try
            {
                _activity.StartActivity(Android.Content.Intent.CreateChooser(emailIntent, chooserTitle));
            }
            catch
            {
            }
        }

        public override void OpenAppInStore(string id)
        {
            // A null id means this app's own package name, so callers can open their own listing
            // without knowing it.
            id = id ?? _activity.ApplicationContext.PackageName;
            var intent = new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + id));

            try
            {
                _activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                // Reached when no installed app handles the market: scheme; the same id is opened
                // as a Play Store web page, and the error is logged after that launch.
                var browserIntent = new Intent(Intent.ActionView, Uri.Parse("http://play.google.com/store/apps/details?id=" + id));
                _activity.StartActivity(browserIntent);
                Logger.Error("Can't open market link");
            }
        }

        public override void OpenRecommendedAppsInStore()
        {
            // Searches the store for the publisher's apps, with the same market-first,
            // web-fallback pattern as OpenAppInStore.
            var intent = new Intent(Intent.ActionView, 
                Uri.Parse("market://search?q=pub:LordaNor.com+%E2%80%93+Gardaria"));

            try
            {
                _activity.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                var browserIntent = new Intent(Intent.ActionView, 
                    Uri.Parse("https://play.google.com/store/search?q=pub:LordaNor.com+%E2%80%93+Gardaria"));
                _activity.StartActivity(browserIntent);
                Logger.Error("Can't open recommended apps market link");
            }
        }
    }

}
