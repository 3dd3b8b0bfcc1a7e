/*
 * Contract for the sink that Logger forwards errors, analytics events, install-campaign URLs and
 * debug events to; each error overload takes the application name first.
 */
using System;

namespace Gardaria.Commons.Log
{
    public interface ILogger
    {
        void Error(string appName, string message, string extra = null);

        void Error(string appName, Exception exception, string extra = null);

        void TrackGoogleAnalyticsEvent(TrackEvent ev, string extra = null);

        void TrackFlurryEvent(TrackEvent ev, string extra = null);

        void TrackGoogleAnalyticsCampaign(string urlString);
        
        void LogDebugEvent(string action, string message);
    }
}
