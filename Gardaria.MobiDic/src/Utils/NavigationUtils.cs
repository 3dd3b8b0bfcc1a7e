/*
 * Wraps one shared Xamarin.Forms navigation stack, MainPageNavigation, in static helpers that
 * swallow navigation exceptions. Until it is assigned, each helper's call on it throws inside a
 * try block, so the helper quietly does nothing. Pushes are guarded against overlap, and modal
 * transitions animate only on iOS.
 */
using Gardaria.Commons.Log;
using static Gardaria.Core.Infrastructure;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Net.Http;
using Gardaria.MobiDic.ViewModels;
using Gardaria.Core;

namespace Gardaria.MobiDic.Utils
{
    public class NavigationUtils
    {
        /// <summary>
        /// Set while a push is awaited; any PushAsync call arriving meanwhile returns at once
        /// without pushing.
        /// </summary>
        private static bool _navigating;

        public static Xamarin.Forms.INavigation MainPageNavigation
        {
            get;
            set;
        }

        public static async Task PushAsync(Xamarin.Forms.Page page)
        {
            if (_navigating) return;

            _navigating = true;
            try
            {
                await MainPageNavigation.PushAsync(page);
                _navigating = false;
            }
            catch (Exception)
            {
                // Reset on failure too, otherwise every later push would be ignored.
                _navigating = false;
            }
        }

        public static async Task PopAsync(Xamarin.Forms.Page page)
        {
            try
            {
                // Clears the whole stack back to the root page rather than removing one page.
                await MainPageNavigation.PopToRootAsync();
            }
            catch (Exception)
            {
            }
        }

        public static async Task PushModalAsync(Xamarin.Forms.Page page)
        {
            try
            {
                bool animated = Xamarin.Forms.Device.OS == TargetPlatform.iOS;
                await MainPageNavigation.PushModalAsync(page, animated);
            }
            catch (Exception)
            {
            }
        }

        public static async Task<Xamarin.Forms.Page> PopModalAsync()
        {
            try
            {
                bool animated = Xamarin.Forms.Device.OS == TargetPlatform.iOS;
                return await MainPageNavigation.PopModalAsync(animated);

            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void OpenBookmarks()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await PushAsync(App.GetBookmarksPage());
                // Tracked once PushAsync returns, also when the push was dropped because another
                // was in progress.
                Logger.Track(TrackEvent.OpenBookmarks);
            });
        }
    }
}
