/*
 * Receives Google Cloud Messaging broadcasts and handles them in a background intent service under
 * a partial wake lock. The receiver acquires the shared wake lock and forwards each intent to
 * GcmService. The service handles registration, plain incoming messages, notification display and
 * a full re-registration command, then releases the lock. Lock acquire and release share one
 * static lock object.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Gardaria.WordHub.Android.Activities;
using Gardaria.WordHub.Common;

namespace Gardaria.WordHub.Android.PushNotifications
{
	/// <summary>
	/// Listens for GCM receive, registration and retry actions, the app's own notification action
	/// and boot completion, restricted to the app's category.
	/// </summary>
	[BroadcastReceiver (Exported = true), IntentFilter (new [] { "com.google.android.c2dm.intent.RECEIVE", "com.google.android.c2dm.intent.REGISTRATION", "com.google.android.gcm.intent.RETRY", "com.gardaria.wordhub.notifications.RECEIVED", "android.intent.action.BOOT_COMPLETED" }, Categories = new [] { "com.gardaria.wordhub" })]
	public class GcmBroadcastReceiver : BroadcastReceiver
	{
		#region implemented abstract members of BroadcastReceiver
		public override void OnReceive (Context context, Intent intent)
		{
			var className = context.PackageName + ".GCMIntentService";
			GcmService.RunIntentInService (context, intent, typeof(GcmService));

			// Reports success back only for ordered broadcasts, where a result can be set.
			if (IsOrderedBroadcast) {
				SetResult (Result.Ok, null, null);
			}
		}
		#endregion
	}

	[Service]
	public class GcmService : IntentService
	{
		private const string WAKELOCK_KEY = "GCM_LIB";

		/// <summary>
		/// One wake lock is shared by all intents; every acquire in RunIntentInService is matched
		/// by the release in OnHandleIntent's finally block.
		/// </summary>
		private static PowerManager.WakeLock _wakeLock;
		protected override void OnHandleIntent (Intent intent)
		{
			try
			{
				var context = ApplicationContext;
				var action = intent.Action;
				var notificationManger = (NotificationManager)GetSystemService(NotificationService);

				AndroidNotificationManager.Initialize(context, notificationManger);

				// The RST_FULL command clears the stored registration flag, asks for a new push
				// registration, and ends handling of this intent. Errors from the outer steps are
				// swallowed by the catch below, and the finally block still releases the wake
				// lock.
				if (intent.Extras.GetString("CMD") == "RST_FULL")
				{
					try
					{
						Gardaria.Core.Infrastructure.Storage.PutBool("Push_Registered", false);
						var manager = Gardaria.Core.Infrastructure.AuthorizationManager as AndroidAuthorizationManager;
						manager?.RegisterPushNotification();
					}
					catch
					{
						// ignored
					}
					return;
				}

				if (action.Equals ("com.google.android.c2dm.intent.REGISTRATION"))
				{
					HandleRegistration (context, intent);
				}
				else if (action.Equals ("com.google.android.c2dm.intent.RECEIVE"))
				{
					var messageType = intent.GetStringExtra ("message_type");
					if (messageType == "deleted_messages")
					{
						var totalDeleted = intent.GetStringExtra ("total_deleted");
					}
					else if (String.IsNullOrWhiteSpace (messageType))
					{
						var broadcast = new Intent (ActivityBroadcastReceiver.IntentFilterAction);
						if (intent.Extras != null)
						{
							broadcast.PutExtras (intent.Extras);
						}

						SendOrderedBroadcast (broadcast, null);
					}
				}
				else if (action.Equals (ActivityBroadcastReceiver.IntentFilterAction))
				{
					AndroidNotificationManager.ShowNotification (intent.Extras);
				}
				else if (action.Equals ("com.google.android.gcm.intent.RETRY"))
				{
					HandleRegistration (context, intent);
				}
			}
			catch
			{
				// ignored
			}
			finally
			{
				lock (LOCK)
				{
					// Runs on every path, including the early return and swallowed errors, so each
					// forwarded intent releases what the receiver acquired.
					_wakeLock?.Release();
				}
			}
		}

		void HandleRegistration (Context context, Intent intent)
		{
			if (intent != null)
			{
				var registrationId = intent.GetStringExtra ("registration_id");
				var error = intent.GetStringExtra ("error");

				var unregistration = intent.GetStringExtra ("unregistered");

				// An unregistration notice takes precedence over a registration id and removes the
				// stored registered-version key.
				if (!String.IsNullOrWhiteSpace (unregistration))
				{
					Gardaria.Core.Infrastructure.Storage.Delete ("LatestPushRegistredVersion");
				}
				else if (!String.IsNullOrWhiteSpace (registrationId))
				{
					var manager = Gardaria.Core.Infrastructure.AuthorizationManager as AndroidAuthorizationManager;
					manager?.FinishPushRegistration (registrationId);
				}
			}
		}

		/// <summary>
		/// Creates the wake lock on first use and acquires it before starting the service, so the
		/// device stays awake until OnHandleIntent finishes.
		/// </summary>
		internal static void RunIntentInService (Context context, Intent intent, Type classType)
		{
			lock (LOCK)
			{
				if (_wakeLock == null)
				{
					_wakeLock = PowerManager.FromContext (context).NewWakeLock (WakeLockFlags.Partial, WAKELOCK_KEY);
				}

				_wakeLock.Acquire ();
			}

			// Sets the target class so the broadcast intent, with its action and extras, is
			// delivered to the service.
			intent.SetClass (context, classType);
			context.StartService (intent);
		}

		private static object LOCK = new object ();
	}
}
