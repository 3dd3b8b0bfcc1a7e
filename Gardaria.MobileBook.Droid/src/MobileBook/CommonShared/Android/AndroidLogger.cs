/*
 * Implements ILogger on Android. Google Analytics events go to two trackers and campaign URLs go
 * only to the app tracker. Flurry events pass through FlurryClient.Current, and messages and
 * errors are written to the Android log. LogDebugEvent does nothing, and the extra argument never
 * reaches the analytics or Flurry calls.
 */
using Android.Content;
using Android.Gms.Analytics;
using Android.Gms.Analytics.HitBuilders;
using Gardaria.Commons.Log;
using Gardaria.MobileBook.Droid.Flurry;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Gardaria.MobileBook.CommonShared.Android
{
    public class AndroidLogger : ILogger
    {
        /// <summary>
        /// Kept only to obtain the GoogleAnalytics instance in the constructor.
        /// </summary>
        private Context _context;
        private GoogleAnalytics _analytics;
        private Tracker _appTracker;
        private Tracker _generalTracker;

        public AndroidLogger(Context context)
        {
            _context = context;

            // Two trackers get identical settings; events go to both, campaigns only to the app
            // tracker.
            _analytics = GoogleAnalytics.GetInstance(_context);
            _appTracker = _analytics.NewTracker("YOUR_APP_TRACKING_ID");
            _appTracker.EnableAdvertisingIdCollection(true);
            _appTracker.EnableAutoActivityTracking(true);
            _appTracker.EnableExceptionReporting(true);
            // Sessions end after 300 seconds of background time.
            _appTracker.SetSessionTimeout(300);

            _generalTracker = _analytics.NewTracker("YOUR_GENERAL_TRACKING_ID");
            _generalTracker.EnableAdvertisingIdCollection(true);
            _generalTracker.EnableAutoActivityTracking(true);
            _generalTracker.EnableExceptionReporting(true);
            _generalTracker.SetSessionTimeout(300);
        }

        public void TrackGoogleAnalyticsEvent(TrackEvent ev, string extra = null)
        {
            // The action and the label are both the enum name; extra is not used.
            var eventData = new EventBuilder()
                .SetCategory("General")
                .SetAction(ev.ToString())
                .SetLabel(ev.ToString())
                .Build();

            _appTracker.Send(eventData);
            // The same built hit is sent to both trackers.
            _generalTracker.Send(eventData);
        }

        public void TrackGoogleAnalyticsCampaign(string urlString)
        {
            var screenViewBuilder = new ScreenViewBuilder();
            // Campaign parameters are read from the URL into a screen-view hit.
            screenViewBuilder.SetCampaignParamsFromUrl(urlString);
            _appTracker.Send(screenViewBuilder.Build());
        }

        public void TrackFlurryEvent(TrackEvent ev, string extra = null)
        {
            // Only the event name reaches Flurry. FlurryClient logs JNI failures instead of
            // throwing them.
            FlurryClient.Current.LogEvent(ev.ToString());
        }

        public void Log(string appName, string message)
        {
            // Logged at debug level, with appName as the tag.
            global::Android.Util.Log.Debug(appName, message);
        }

        public void Error(string appName, Exception exc, string extra = null)
        {
            // The empty catch also covers a null exc: reading exc.Message then throws and nothing
            // is logged.
            try
            {
                // This dictionary is built but never sent anywhere.
                var data = new Dictionary<string, string>
                {
                    { "Description:", "custom error" }
                };
                if (extra != null)
                    data.Add("Data:", extra);

                // Only the message is forwarded; extra and the stack trace are dropped.
                Error(appName, exc.Message, null);
            }
            catch
            {
            }
        }

        public void Error(string appName, string message, string extra = null)
        {
            try
            {
                var data = new Dictionary<string, string>
                {
                    { "Description:", "custom error" }
                };
                if (extra != null)
                    data.Add("Data:", extra);

                // Errors go only to the device log, not to analytics.
                global::Android.Util.Log.Error(appName, message);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Debug events are discarded in this logger.
        /// </summary>
        public void LogDebugEvent(string action, string message)
        {
        }
    }
}
