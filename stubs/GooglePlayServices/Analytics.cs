// Stand-in for Google Play Services' Analytics v4 and App Indexing (Android.Gms.Analytics, .AppIndexing):
// trackers take their settings and hits and send nothing anywhere; App Indexing is an API a client may add.
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common.Apis;

namespace Android.Gms.Analytics
{
    public sealed class GoogleAnalytics : Java.Lang.Object
    {
        static readonly GoogleAnalytics s_instance = new GoogleAnalytics();
        public static GoogleAnalytics GetInstance(Context context) => s_instance;
        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public sealed class Tracker : Java.Lang.Object
    {
        internal Tracker(string trackingId) { TrackingId = trackingId; }
        internal string TrackingId { get; }
        internal readonly List<IDictionary<string, string>> Hits = new List<IDictionary<string, string>>();
        /// <summary>
        /// These four setters ignore their arguments, while the real tracker turns on the named
        /// collection, tracking or reporting, or sets the session timeout.
        /// </summary>
        public void EnableAdvertisingIdCollection(bool enabled) { }
        public void EnableAutoActivityTracking(bool enabled) { }
        public void EnableExceptionReporting(bool enabled) { }
        public void SetSessionTimeout(long seconds) { }
        /// <summary>
        /// Each non-null hit is kept in Hits and never transmitted, unlike the real tracker, which
        /// dispatches hits to Google Analytics.
        /// </summary>
        public void Send(IDictionary<string, string> hit) { if (hit != null) Hits.Add(hit); }
    }
}

namespace Android.Gms.Analytics.HitBuilders
{
    public class EventBuilder : Java.Lang.Object
    {
        readonly Dictionary<string, string> _hit = new Dictionary<string, string> { { "&t", "event" } };
        public EventBuilder SetCategory(string category) { _hit["&ec"] = category; return this; }
        public EventBuilder SetAction(string action) { _hit["&ea"] = action; return this; }
        public EventBuilder SetLabel(string label) { _hit["&el"] = label; return this; }
        public IDictionary<string, string> Build() => new Dictionary<string, string>(_hit);
    }

    public class ScreenViewBuilder : Java.Lang.Object
    {
        readonly Dictionary<string, string> _hit = new Dictionary<string, string> { { "&t", "screenview" } };
        public ScreenViewBuilder SetCampaignParamsFromUrl(string url) { _hit["&cc"] = url; return this; }
        public IDictionary<string, string> Build() => new Dictionary<string, string>(_hit);
    }
}

namespace Android.Gms.AppIndexing
{
    public static class AppIndex
    {
        public static readonly Api API = new Api("AppIndex.API");
    }
}
