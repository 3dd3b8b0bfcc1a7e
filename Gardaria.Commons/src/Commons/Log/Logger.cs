/*
 * Routes errors and analytics events to an ILogger set through Initialize or to Xamarin Insights,
 * and buffers calls made before the matching target is ready. Each call becomes an action passed
 * to PerformLogging with a flag that says whether it needs Insights. When the target is ready, the
 * pending queue is flushed first, so older entries run before the new one. Initialize stores the
 * sink and application name, then flushes. All state is static.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Collections.Generic;

namespace Gardaria.Commons.Log
{
    public class Logger
    {
        /// <summary>
        /// Pending actions in call order, each paired with true when it targets Insights and false
        /// when it targets the ILogger.
        /// </summary>
        private static Queue<Tuple<Action, bool>> _loggingQueue = new Queue<Tuple<Action, bool>>();
        private static Queue<string> _delayedTraces = new Queue<string>();
        private static Queue<Tuple<string, string>> _delayedErrors = new Queue<Tuple<string, string>>();
        private static Queue<Tuple<Exception, string>> _delayedExceptions = new Queue<Tuple<Exception, string>>();

        private static ILogger Current { get; set; }

        public static bool IsXamarinEnabled { get; set; }

        static Logger()
        {
            IsXamarinEnabled = true;
        }

        public static void Initialize(string appName, ILogger logger)
        {
            Current = logger;
            // AppName must be set before the flush, because queued error actions read it only when
            // they run.
            AppName = appName;
            PerformQueues();
        }

        public static string AppName { get; private set; }

        private static void PerformQueues()
        {
            // Nothing is flushed until at least one target is ready. Each dequeued entry runs only
            // if its own target is ready and is otherwise discarded, and the count is re-read
            // after every step.
            if (Current != null || Xamarin.Insights.IsInitialized)
            {
                var queueCount = _loggingQueue.Count;

                while (queueCount > 0)
                {
                    var item = _loggingQueue.Dequeue();

                    if (( !item.Item2 && Current != null ) || ( item.Item2 && Xamarin.Insights.IsInitialized ))
                    {
                        item.Item1();
                    }

                    queueCount = _loggingQueue.Count;
                }
            }
        }

        public static void Error(string message, string extra = null, [CallerMemberName]string memberName = "", [CallerFilePath]string sourceFilePath = "", [CallerLineNumber]int sourceLineNumber = 0)
        {            
            // The note is always wrapped, so even a null extra yields one entry; for extra "x" the
            // joined text is "Custom message:: x".
            Error (message, new Dictionary<string, string>(){ {"Custom message:", extra} }, memberName, sourceFilePath, sourceLineNumber);         
        }

        public static void Error(string message, IDictionary<string, string> extra, [CallerMemberName]string memberName = "", [CallerFilePath]string sourceFilePath = "", [CallerLineNumber]int sourceLineNumber = 0)
        {
            try
            {
                string extraStr = null;

                if (extra != null && extra.Count > 0)
                {
                    extraStr = string.Join(",", extra.Select(x => x.Key + ": " + x.Value));
                }

                PerformLogging(() => {
                    Current.Error(AppName, string.Format("{0} {2} at {3} : {1}", message, memberName, sourceFilePath, sourceLineNumber), extraStr);
                });

                if (IsXamarinEnabled)
                {                
                    var extraData = new Dictionary<string, string>(extra);
                    extraData.Add("Description:", "Custom error");

                    try
                    {
                        // Throwing and catching gives Insights an exception object that carries a
                        // stack trace.
                        throw new Exception(message);
                    }
                    catch(Exception exc)
                    {
                        PerformLogging(() => Xamarin.Insights.Report(exc, extraData), true);                        
                    }
                }

            }catch{}
        }

        public static void Error(Exception exc, string extra)
        {
            Error(exc, new Dictionary<string, string>(){ {"Custom message:", extra} });
        }
        		
		public static void Error(Exception exc, IDictionary<string, string> extra = null)
		{
			if (extra != null)
			{
				// This adds to the caller's own dictionary, so the key must not already be
				// present.
				extra.Add("Description:", "Custom error");
			}

            string extraStr = null;

            if (extra != null && extra.Count > 0)
            {
                extraStr = string.Join(",", extra.Select(x => x.Key + ": " + x.Value));
            }

            PerformLogging(() => {
                Current.Error(AppName, exc, extraStr);
            });

            PerformLogging(() => Xamarin.Insights.Report(exc, (System.Collections.IDictionary)extra), true);
		}

        private static void PerformLogging(Action action, bool xamarin = false)
        {
            if ( (!xamarin && Current != null) || (IsXamarinEnabled && xamarin && Xamarin.Insights.IsInitialized))
            {
                PerformQueues();
                action();
            }
            else
            {
                // With Insights disabled, calls whose target isn't ready are dropped instead of
                // queued, and this includes ILogger calls.
                if (!IsXamarinEnabled)
                {
                    return;
                }

                _loggingQueue.Enqueue(new Tuple<Action, bool>(action, xamarin));
            }
        }

        public static void Identify(string id, IDictionary<string, string> traits)
		{
            PerformLogging(() => Xamarin.Insights.Identify(id, traits), true);
		}

        public static void Track(TrackEvent ev, IDictionary<string, string> table = null)
        {
            // The Google Analytics and Flurry calls are queued under the Insights flag too, so
            // they wait until Insights is initialized.
            PerformLogging(() => 
            {
                Xamarin.Insights.Track(ev.ToString(), table);
                Current.TrackGoogleAnalyticsEvent(ev);
                Current.TrackFlurryEvent(ev);
            }, true);
        }

        public static void TrackInstallCampaign(string url)
        {
            // This call bypasses the queue, so Current must already be set by Initialize.
            Current.TrackGoogleAnalyticsCampaign(url);
        }

        public static void LogDebugEvent(string action, string message)
        {
            Current.LogDebugEvent(action, message);
        }
    }
}
