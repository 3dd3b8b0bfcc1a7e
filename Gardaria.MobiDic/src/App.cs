/*
 * Sets up the Xamarin.Forms application. The constructor creates an empty in-memory history, loads
 * the bookmark and recent lists from their files, seeds stored settings with the home page, and
 * builds the main navigation page. Static helpers then pass search, find-in-page, share and home
 * requests to the view model of the MainPage that GetMainPage created. Searches that arrive before
 * the database is ready wait until OnDbInitialized raises DbInitialized. The database context is
 * created lazily on first access.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using static Gardaria.Core.Infrastructure;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.DB;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Pages;
using Gardaria.MobiDic.Utils;

namespace Gardaria.MobiDic
{
    public class App : Application
    {
        /// <summary>
        /// Set by GetMainPage. The static helpers below dereference it, so they rely on the
        /// constructor having already run.
        /// </summary>
        private static MainPage CurrentMainPage;
        private static DbContext _database;

        public List<PageInfo> History { get; protected set; }
        public PageList Recent { get; protected set; }
        public PageList Bookmarks { get; protected set; }

        /// <summary>
        /// Returns null whenever Utility.UseDatabase is false. Otherwise it creates one DbContext
        /// on the first read and returns that same instance afterwards.
        /// </summary>
        public static DbContext Database
        {
            get
            {
                if (!Utility.UseDatabase)
                    return null;

                return _database ?? (_database = new DbContext());
            }
        }

        public bool IsDbInitialized { get; set; }
        public EventHandler DbInitialized;
        public EventHandler<PageInfo> PageChanged;

        public App()
        {
            History = new List<PageInfo>();

            Bookmarks = new PageList("bookmarks");
            Bookmarks.ReadFromFile();
            Recent = new PageList("recent");
            Recent.ReadFromFile();

            // Records the home page as the current page and flags it as changed in storage.
            Storage.Put<bool>("IsCurrentPageChanged", true);
            Storage.Put("CurrentPage", PageInfo.HomePage.ToSettingString());
            

            // Must run in the constructor because GetMainPage sets CurrentMainPage and the main
            // navigation that the static helpers use.
            MainPage = GetMainPage();
        }

        public static Page GetMainPage()
        {
            CurrentMainPage = new MainPage();
            Page p = Utility.GetNavigationPage(CurrentMainPage, null, false);
            // Exposes the main page's navigation statically through NavigationUtils.
            NavigationUtils.MainPageNavigation = p.Navigation;
            return p;
        }

        public static Page GetSearchPage()
        {
            return Utility.GetNavigationPage(new SearchPage(), GardariaLocalizer.GetString("Search"), false);
        }

        public static Page GetBookmarksPage()
        {
            return Utility.GetNavigationPage(new BookmarksPage(), GardariaLocalizer.GetString("BookmarksPageName"), false);
        }

        public static Page GetSettingsPage()
        {
            return Utility.GetNavigationPage(new SettingsPage(), GardariaLocalizer.GetString("SettingsPageName"), false);
        }

        public static Page GetRatePage()
        {
            return Utility.GetNavigationPage(new RatePage(), "", true);
        }

        /// <summary>
        /// Reads IsDbInitialized under a lock on the App instance. If it is true, the search runs
        /// now. Otherwise a handler is added to DbInitialized, and the search runs when
        /// OnDbInitialized raises that event.
        /// </summary>
        public static void SearchText(string text, bool isDeepLink = false)
        {
            bool isDbInitialized = false; //fixes compiler warning
            var app = (App)Current;
            lock (app)
            {
                isDbInitialized = app.IsDbInitialized;
            } 
            if(isDbInitialized)
                InternalSearchText(text, isDeepLink);
            else
            {
                app.DbInitialized += new EventHandler((o, e) =>
                {
                    InternalSearchText(text, isDeepLink);
                });
            }
        }
        private static void InternalSearchText(string text, bool isDeepLink = false)
        {
            // The page change is moved to the UI thread because the caller may not be on it, for
            // example a deferred DbInitialized handler.
            Device.BeginInvokeOnMainThread(() => //Xamarin android facepalm
            {
                // Builds a Regular-mode page for the word with NeedsCheck set, then opens it,
                // passing along whether the request came from a deep link.
                CurrentMainPage.ViewModel.CurrentPage =
                    new PageInfo { Word = text, SearchMode = SearchMode.Regular, NeedsCheck = true };

                CurrentMainPage.ViewModel.OpenPage(isDeepLink);
            });
        }

        public static void FindInPage(string text)
        {
            CurrentMainPage.ViewModel.FindInPage(text);
        }

        /// <summary>
        /// Unlike SearchText, this runs on the calling thread and does not wait for the database.
        /// </summary>
        public static void OpenHomepage(bool isDeepLink = false)
        {
            CurrentMainPage.ViewModel.CurrentPage = PageInfo.HomePage;
            CurrentMainPage.ViewModel.OpenPage(isDeepLink);
        }

        public static void ShareText(string text)
        {
            CurrentMainPage.ViewModel.ShareText(text);
        }

        public static void OpenSearch()
        {
            Device.BeginInvokeOnMainThread(() => 
            {
                CurrentMainPage.ViewModel.OpenSearchPage();
            });
        }

        /// <summary>
        /// Raises DbInitialized with the current application as sender and does nothing if no
        /// handler is attached. It does not set IsDbInitialized itself.
        /// </summary>
        public void OnDbInitialized()
        {
            if (DbInitialized != null)
                DbInitialized(Current, EventArgs.Empty);
        }

        /// <summary>
        /// Raises PageChanged with the current application as sender and the new page info, if
        /// anyone is subscribed.
        /// </summary>
        public void OnPageChanged(PageInfo pageInfo)
        {
            if (PageChanged != null)
                PageChanged(Current, pageInfo);
        }

        /// <summary>
        /// The lifecycle hooks are left empty, so starting, sleeping and resuming do nothing extra
        /// here.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
