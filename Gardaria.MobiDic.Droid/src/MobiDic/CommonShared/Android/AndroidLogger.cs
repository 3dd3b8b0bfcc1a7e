/*
 * Implements the shared logger on Android. Events go to two Google Analytics trackers and to
 * Flurry, campaign URLs go to the app tracker only, and log and error messages are written to the
 * Android log with the caller's app name as the tag. Both trackers are created and configured
 * identically in the constructor, so an instance can send as soon as it is built.
 */
using Gardaria.Commons.Log;
using Android.Gms.Analytics;
using Android.Util;
using Android.Content;
using Android.Gms.Analytics.HitBuilders;
using System;
using System.Collections.Generic;
using Gardaria.MobileBook.Droid.Flurry;

namespace Gardaria.MobiDic.CommonShared.Android
{
    public class AndroidLogger : ILogger
    {
        private Context _context;
        private GoogleAnalytics _analytics;
        private Tracker _appTracker;
        private Tracker _generalTracker;

        public AndroidLogger (Context context)
        {
            _context = context;
            _analytics = GoogleAnalytics.GetInstance(_context);
            _appTracker = _analytics.NewTracker("UA-XXXXXXXX-1");

            _appTracker.EnableAdvertisingIdCollection(true);
            _appTracker.EnableAutoActivityTracking(true);
            _appTracker.EnableExceptionReporting(true);
            // The session timeout is in seconds: after 300 seconds without activity, the next hit
            // starts a new session.
            _appTracker.SetSessionTimeout(300);

            _generalTracker = _analytics.NewTracker("UA-XXXXXXXX-2");
            _generalTracker.EnableAdvertisingIdCollection(true);
            _generalTracker.EnableAutoActivityTracking(true);
            _generalTracker.EnableExceptionReporting(true);
            _generalTracker.SetSessionTimeout(300);
        }

        public void TrackGoogleAnalyticsEvent (TrackEvent ev, string extra = null)
        {
            // The enum member's name is used as both action and label under the fixed General
            // category. The same built map is sent to both trackers.
            IDictionary<string, string> eventData = new EventBuilder().SetCategory("General").SetAction(ev.ToString()).SetLabel(ev.ToString()).Build();
            _appTracker.Send(eventData);
            _generalTracker.Send(eventData);
        }

        public void TrackGoogleAnalyticsCampaign (string urlString)
        {
            ScreenViewBuilder sb = new ScreenViewBuilder();
            // Campaign parameters are parsed from the URL's query and attached to a screen-view
            // hit.
            sb.SetCampaignParamsFromUrl(urlString);
            _appTracker.Send(sb.Build());
        }

        public void TrackFlurryEvent (TrackEvent ev, string extra = null)
        {
            FlurryClient.Current.LogEvent(ev.ToString());
        }

        public void Log(string appName, string message)
        {
            global::Android.Util.Log.Debug(appName, message);
        }

        /// <summary>
        /// Reduces the exception to its message and calls the string overload, so no stack trace is
        /// logged. Any exception raised along the way is ignored.
        /// </summary>
        public void Error(string appName, Exception exc, string extra = null)
        {
            try
            {
                Dictionary<string, string> errorData = new Dictionary<string, string>
                {
                    {"Description:", "custom error"}
                };
                if (extra != null)
                    errorData.Add("Data:", extra);
                Error(appName, exc.Message);
            }
            catch { }
        }

        /// <summary>
        /// Logs at error level with appName as the tag. The try/catch keeps a logging failure from
        /// reaching the caller.
        /// </summary>
        public void Error(string appName, string message, string extra = null) 
        {
            try
            {
                Dictionary<string, string> errorData = new Dictionary<string, string>
                {
                    {"Description:", "custom error"}
                };
                if (extra != null)
                    errorData.Add("Data:", extra);
                global::Android.Util.Log.Error(appName, message);
            }
            catch { }
        }

        public void LogDebugEvent(string action, string message)
        {
        }
    }
}
