// Stand-in for Xamarin.Insights, a retired crash-reporting service: it keeps the calls the code
// makes and records nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xamarin
{
    public static class Insights
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize(string apiKey, object appContext, bool blockOnStartupCrashes)
        {
            IsInitialized = true;
        }

        public static void Report(Exception exception, IDictionary extraData = null) { }

        public static void Identify(string uid, IDictionary<string, string> table) { }

        public static void Track(string trackIdentifier, IDictionary<string, string> table = null) { }
    }
}
