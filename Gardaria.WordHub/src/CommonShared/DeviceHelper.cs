/*
 * Runs an action on the Android main thread. If already on the main looper it runs inline;
 * otherwise it is posted to the application's synchronization context. A null action does nothing.
 * Exceptions from an inline run, or from the post itself, are swallowed.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using System.Threading;

namespace Gardaria.CommonShared {
    public static class DeviceHelper {
        public static void RunOnUiThread(Action action) {
            if(action == null)
                return;

            if(Looper.MyLooper() != Looper.MainLooper) {
                try {
                    Application.SynchronizationContext.Post(_ => action(), null);
                } catch {
                }
            } else {
                try {
                    action();
                } catch {
                }
            }
        }

        public static bool CheckMainThread() {
            return (Looper.MyLooper() == Looper.MainLooper);
        }
    }
}
