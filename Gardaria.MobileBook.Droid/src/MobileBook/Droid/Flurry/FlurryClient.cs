/*
 * Calls the Flurry analytics Java SDK from C# through raw JNI rather than through a generated
 * binding. The private constructor looks up the FlurryAgent class and its static method IDs once,
 * and Current hands out one lazily created instance that keeps them. Each public method packs its
 * arguments into JValue values and invokes the matching static Java method inside ExceptionSafe,
 * so a failed call is logged instead of thrown. Init turns SDK logging off before it initialises
 * with the stored API key.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Java.Lang;
using System.Threading;
using System.Collections.Generic;
using Android.App;

namespace Gardaria.MobileBook.Droid.Flurry
{
	public class FlurryClient
	{
		private readonly IntPtr _flurryClass,
								_flurryInit,
								_flurryOnStartSession,
								_flurryOnEndSession,
								_flurrySetContinueSessionMillis,
								_flurryLogEvent,
								_flurryLogEventMap,
								_flurrySetUserId,
								_flurrySetAge,
								_flurrySetGender,
								_flurrySetReportLocation,
								_flurrySetLogEnabled,
								_flurryOnError;

		private readonly string _apiKeyValue;

		private static FlurryClient _current;

		/// <summary>
		/// Created on first read and reused afterwards; nothing resets it.
		/// </summary>
		public static FlurryClient Current
		{
			get
			{
				if (_current == null)
				{
					_current = new FlurryClient();
				}
				return _current;
			}    
		}

		private FlurryClient()
		{
			_apiKeyValue = "FLURRY_API_KEY";
			// Method IDs are resolved against JNI type signatures, so each string must match the
			// Java method exactly, including its return type, or the lookup fails.
			_flurryClass = JNIEnv.FindClass("com/flurry/android/FlurryAgent");
			_flurryInit = JNIEnv.GetStaticMethodID(_flurryClass, "init", "(Landroid/content/Context;Ljava/lang/String;)V");
			_flurryOnStartSession = JNIEnv.GetStaticMethodID(_flurryClass, "onStartSession", "(Landroid/content/Context;)V");
			_flurryOnEndSession = JNIEnv.GetStaticMethodID(_flurryClass, "onEndSession", "(Landroid/content/Context;)V");
			_flurrySetContinueSessionMillis = JNIEnv.GetStaticMethodID(_flurryClass, "setContinueSessionMillis", "(J)V");
			_flurryLogEvent = JNIEnv.GetStaticMethodID(_flurryClass, "logEvent", "(Ljava/lang/String;)Lcom/flurry/android/FlurryEventRecordStatus;");
			// A second logEvent overload, told apart from the one above only by its signature,
			// which also takes a java.util.Map of parameters.
			_flurryLogEventMap = JNIEnv.GetStaticMethodID(_flurryClass, "logEvent", "(Ljava/lang/String;Ljava/util/Map;)Lcom/flurry/android/FlurryEventRecordStatus;");
			_flurrySetLogEnabled = JNIEnv.GetStaticMethodID(_flurryClass, "setLogEnabled", "(Z)V");
			_flurryOnError = JNIEnv.GetStaticMethodID(_flurryClass, "onError", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V");
		}

		public void Init(Context context)
		{
			setLogEnabled (false);
			ExceptionSafe (() => JNIEnv.CallStaticVoidMethod (_flurryClass, _flurryInit, new JValue (context), new JValue (new Java.Lang.String (_apiKeyValue))));
		}

		public void OnStartActivity(Activity activity)
		{
			ExceptionSafe(() => JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryOnStartSession, new JValue(activity), new JValue(new Java.Lang.String(_apiKeyValue))));
		}

		public void OnStopActivity(Activity activity)
		{
			ExceptionSafe(() => JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryOnEndSession, new JValue(activity)));
		}

		public void setContinueSessionMillis(long millis)
		{
			ExceptionSafe(() => JNIEnv.CallStaticVoidMethod(_flurryClass, _flurrySetContinueSessionMillis, new JValue(millis)));
		}

		public void LogEvent(string eventName)
		{
			ExceptionSafe(() => JNIEnv.CallStaticObjectMethod(_flurryClass, _flurryLogEvent, new JValue(new Java.Lang.String(eventName))));
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			// The .NET dictionary is wrapped as a JavaDictionary so it can be passed as the JNI
			// Map argument.
			var actualParams = new JavaDictionary<string, string>(parameters);
			ExceptionSafe(() => JNIEnv.CallStaticObjectMethod(_flurryClass, _flurryLogEventMap, new JValue(new Java.Lang.String(eventName)), new JValue(actualParams)));
		}

		public void setLogEnabled(bool enabled)
		{
			ExceptionSafe(() => JNIEnv.CallStaticVoidMethod(_flurryClass, _flurrySetLogEnabled, new JValue(enabled)));
		}

		public void onError(string errorId, string message, string errorClass)
		{
			ExceptionSafe(() => JNIEnv.CallStaticVoidMethod(_flurryClass, _flurryOnError, new JValue(new Java.Lang.String(errorId)), new JValue(new Java.Lang.String(message)), new JValue(new Java.Lang.String(errorClass))));
		}
			

		/// <summary>
		/// Runs one JNI call and rethrows ThreadAbortException so thread aborts still propagate.
		/// Any other exception is logged at info level under the FlurryClient tag.
		/// </summary>
		private static void ExceptionSafe(System.Action action)
		{
			try
			{
				action.Invoke();
			}
			catch (global::System.Threading.ThreadAbortException)
			{
				throw;
			}
			catch (System.Exception exception)
			{
				Log.Info("FlurryClient", "Exception seen in calling Flurry through JNI {0}", exception.ToString());
			}
		}

		/// <summary>
		/// Releases the JNI reference to the FlurryAgent class when the instance is finalized.
		/// </summary>
		~FlurryClient()
		{
			JNIEnv.DeleteGlobalRef(_flurryClass);
		}
	}
}
