/*
 * Turns push notification extras into GameNotification objects, posts system notifications that
 * reopen the splash activity, and packs a GameNotification back into a Bundle for an activity.
 * State is static: Initialize stores the Context and NotificationManager that ShowNotification and
 * CancelNotification use, so it must run before either. CreateNotification and
 * GetBundleForActivity need no setup. Notification ids come from a counter persisted in Storage,
 * not from this class.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using static Gardaria.Core.Infrastructure;
using Gardaria.Games.WordHub.Droid;
using Gardaria.WordHub.Common;
using static Android.Support.V4.App.NotificationCompat;
using GameNotification = Gardaria.Core.PushNotifications.GameNotification;

namespace Gardaria.WordHub.Android.PushNotifications
{
    public class AndroidNotificationManager
    {
        private static Context _context;
        private static NotificationManager _notificationManager;
        private System.Collections.Generic.List<GameNotification> _notifications;
        private static object _current;

        static AndroidNotificationManager()
        {
                
        }

        private AndroidNotificationManager()
        {
            
        }

        /// <summary>
        /// A new context drops the cached current instance; the manager and context are replaced
        /// each time.
        /// </summary>
        public static void Initialize(Context context, NotificationManager notificationManager)
        {
            if (_context != context)
            {
                _current = null;
            }
            
            _context = context;
            _notificationManager = notificationManager;
        }

        public static GameNotification CreateNotification(Bundle bundle)
        {
            // Copying the extras into a string map lets each numeric field below be parsed the
            // same way, whatever Java type the extra held.
            var values = new System.Collections.Generic.Dictionary<string, string>();

            if (bundle != null)
            {
                foreach (string key in bundle.KeySet())
                {
                    Java.Lang.Object value = bundle.Get(key);
                    // Every extra is stored as its string form; null values stay null.
                    values[key] = value == null ? null : value.ToString();
                }
            }

            var userId = 0;
            var gameId = 0;
            var badge = 0;
            var gameStatus = 0;

            // Missing, blank or unparsable ids stay 0; TryParse writes 0 on failure.
            if (values.ContainsKey("userId") && !string.IsNullOrWhiteSpace(values["userId"]))
            {
                int.TryParse(values["userId"], out userId);
            }
            if (values.ContainsKey("gameId") && !string.IsNullOrWhiteSpace(values["gameId"]))
            {
                int.TryParse(values["gameId"], out gameId);
            }
            if (values.ContainsKey("badge") && !string.IsNullOrWhiteSpace(values["badge"]))
            {
                int.TryParse(values["badge"], out badge);
            }
            if (values.ContainsKey("gameStatus") && !string.IsNullOrWhiteSpace(values["gameStatus"]))
            {
                int.TryParse(values["gameStatus"], out gameStatus);
            }

            // The status is cast to short before the enum cast. Badge starts at 0 and adding the
            // parsed value leaves it equal to that value, so "3" gives 3 and a missing badge gives
            // 0.
            var noty = new GameNotification()
            {
                UserId = userId,
                GameId = gameId,
                Values = values,
                GameStatus = (Connect.Enums.NotificationGameStatus)(short)gameStatus,
                Badge = 0
            };
            noty.Badge += badge;
            if (values.ContainsKey("alert"))
            {
                noty.Message = values["alert"];
                // The pattern is the literal six characters backslash, u, 0, 0, 2, 7, because the
                // C# string escapes the backslash. Each such run becomes an apostrophe.
                noty.Message = noty.Message.Replace("\\u0027", "'");
            }
            if (values.ContainsKey("lang"))
            {
                noty.Lang = values["lang"];
            }
            return noty;
        }

        protected void CancelNotification(int id)
        {
            _notificationManager.Cancel(id);
        }

        public static void ShowNotification(Bundle gameNotification)
        {
            Intent intent = new Intent(_context, typeof(SplashScreen.SplashActivity));
            // ClearTop brings an existing splash activity forward and finishes the activities
            // above it. The copied extras let it read the same keys that CreateNotification
            // parses.
            intent.AddFlags(ActivityFlags.ClearTop);
            intent.PutExtras(gameNotification);
            intent.PutExtra("test", "test1");
            // Each notification gets the next stored id, so earlier ones are not replaced; the
            // counter is kept in Storage.
            int id = Storage.GetInt("PushNotifications_LatestId", 0) + 1;
            // Example: a stored 7 makes this notification 8 and stores 8 for the next call.
            Storage.PutInt("PushNotifications_LatestId", id);

            // Using the id as the request code keeps each PendingIntent distinct, so UpdateCurrent
            // cannot overwrite the extras of an earlier notification's intent.
            var pendingIntent = PendingIntent.GetActivity(_context, id, intent, PendingIntentFlags.UpdateCurrent);

            // AutoCancel removes the notification when it is tapped. The text shown is the "alert"
            // extra, and the title is the app name.
            Builder builder = (new Builder(_context)
                .SetAutoCancel(true)
                .SetDefaults((int) (NotificationDefaults.Lights | NotificationDefaults.Sound |
                                    NotificationDefaults.Vibrate))
                .SetContentIntent(pendingIntent)
                .SetContentTitle(_context.GetString(Resource.String.app_name))
                .SetSmallIcon(Resource.Drawable.icon)
                .SetExtras(gameNotification)
                .SetContentText(gameNotification.GetString("alert")));

            _notificationManager.Notify(id, builder.Build());
        }

        public static Bundle GetBundleForActivity(GameNotification gameNotification)
        {
            // Ids are stored as ints. CreateNotification reads them back through ToString, so a
            // bundle built here parses into the same user and game ids.
            var bundle = new Bundle();
            // Zero or negative ids are left out of the bundle; Id is always included.
            if (gameNotification.UserId > 0)
            {
                bundle.PutInt("userId", gameNotification.UserId);
            }
            if (gameNotification.GameId > 0)
            {
                bundle.PutInt("gameId", gameNotification.GameId);
            }
            bundle.PutInt("Id", gameNotification.Id);
            return bundle;
        }
    }
}
