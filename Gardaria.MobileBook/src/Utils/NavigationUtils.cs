/*
 * Static navigation helpers that run every push and pop through one shared INavigation, which must
 * be assigned to MainPageNavigation before any call. Exceptions from the navigation stack are
 * swallowed, so callers never see one. OpenBookmarks and OpenUserProgressWindow post their push to
 * the main thread and then record a tracking event.
 */
using System;
using Gardaria.MobileBook.Common;
using Xamarin.Forms;
using Gardaria.MobileBook.Pages;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.DB;
using Gardaria.Commons.Log;
using System.Threading.Tasks;

namespace Gardaria.MobileBook.Utils
{
    public class NavigationUtils
    {
        public static INavigation MainPageNavigation { get; set; }

        /// <summary>
        /// Set while a push is in progress, so a second push requested before the first finishes is
        /// dropped, not queued; a double tap opens one page.
        /// </summary>
        private static bool _navigating = false;

        public static async Task PushAsync(Page page)
        {
            if (_navigating)
            {
                return;
            }
            _navigating = true;
            try
            {
                await MainPageNavigation.PushAsync(page);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Reset in finally so that a push that throws does not block every later push.
                _navigating = false;
            }
        }

        public static async Task PopAsync(Page page)
        {
            try
            {
                // Returns to the root page, unwinding all pushed pages.
                await MainPageNavigation.PopToRootAsync();
            }
            catch (Exception)
            {
            }
        }

        public static async Task PushModalAsync(Page page)
        {
            try
            {
                // Modal transitions animate only on iOS.
                await MainPageNavigation.PushModalAsync(page, animated: Device.OS == TargetPlatform.iOS);
            }
            catch (Exception)
            {
            }
        }

        public static async Task<Page> PopModalAsync()
        {
            try
            {
                return await MainPageNavigation.PopModalAsync(animated: Device.OS == TargetPlatform.iOS);
            }
            catch (Exception)
            {
                // Callers get null instead of an exception when the pop fails.
                return null;
            }
        }


        public static void OpenBookmarks()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PushAsync(App.GetBookmarksPage());
                // Tracked after the awaited push returns, including when the push was dropped by
                // the guard or failed.
                Logger.Track(Gardaria.Commons.Log.TrackEvent.OpenBookmarksWindow);
            });
        }

        public static void OpenUserProgressWindow()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PushAsync(App.GetUserProgressPage());
                Logger.Track(Gardaria.Commons.Log.TrackEvent.OpenUserQuizProgress);
            });
        }
    }
}
