/*
 * Handles broadcasts sent with the notifications action. When the extras carry the reset command,
 * it asks to register for push notifications again. Otherwise it turns the extras into a game
 * notification and passes it to the callback given at construction, always with false as the flag.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;

namespace Gardaria.WordHub.Android.PushNotifications
{
	public class ActivityBroadcastReceiver : BroadcastReceiver
	{
		public static readonly string IntentFilterAction = "com.gardaria.wordhub.notifications.RECEIVED";
		private readonly Action<Core.PushNotifications.GameNotification, bool> _onNotificationReceived;

		public ActivityBroadcastReceiver(Action<Core.PushNotifications.GameNotification, bool> onNotificationReceived)
		{
			_onNotificationReceived = onNotificationReceived;
		}

		public override void OnReceive(Context context, Intent intent)
		{
			InvokeAbortBroadcast();

			if (intent.Extras?.GetString("CMD") == "RST_FULL")
			{
				//token updated, reregister
				try
				{
					// Clears the stored registered flag, then asks the authorization manager to
					// register again, but only when it is the Android one. Any exception here is
					// swallowed.
					Storage.PutBool("Push_Registered", false);
					(Core.Infrastructure.AuthorizationManager as AndroidAuthorizationManager)?.RegisterPushNotification();
				}
				catch { }
			}
			else
			{
				_onNotificationReceived?.Invoke(AndroidNotificationManager.CreateNotification(intent.Extras), false);
			}
		}
	}
}
