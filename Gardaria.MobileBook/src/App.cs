/*
 * Keeps the session's history, bookmarks, recent pages and quiz results, each loaded from storage
 * when the app is built, and builds the navigation-wrapped main page. Its static helpers reach the
 * main page's view model through a static field that the constructor sets, so they only work after
 * an App exists. SearchText waits when the database is not ready: it subscribes a one-shot handler
 * to DbInitialized, and OnDbInitialized later raises it. The Get...Page helpers build new
 * navigation-wrapped pages on each call.
 */
using System;
using System.Collections.Generic;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.DB;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Pages;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;
using static Gardaria.Core.Infrastructure;

namespace Gardaria.MobileBook
{
    /// <summary>
    /// The book app: history, bookmarks, recent pages and quiz results for the session, the
    /// database, and the pages the view models open. The platform creates it with whether the
    /// database file is already in place; when it is not, the platform copies it, sets
    /// IsDbInitialized (under a lock on this instance) and calls OnDbInitialized.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Set only by the constructor; FindInPage, OpenHomepage, ShareText and the searches all go
        /// through it.
        /// </summary>
        private static MainPage CurrentMainPage;
        private static DbContext _database;

        public List<PageInfo> History { get; protected set; }
        public PageList Bookmarks { get; protected set; }
        public PageList Recent { get; protected set; }
        public QuizResultsCollection QuizResults { get; protected set; }

        public static DbContext Database
        {
            // Created on first read rather than at startup, so code can use Database before or
            // after App is built.
            get { return _database ?? (_database = new DbContext()); }
        }

        public bool IsDbInitialized { get; set; }
        /// <summary>
        /// SearchText adds self-removing handlers here, and OnDbInitialized invokes whatever is
        /// subscribed.
        /// </summary>
        public EventHandler DbInitialized;
        public EventHandler<PageInfo> PageChanged;

        public App(bool dbFileExist)
        {
            // False means the database is still missing; searches made before OnDbInitialized are
            // queued instead of run.
            IsDbInitialized = dbFileExist;
            History = new List<PageInfo>();
            Bookmarks = new PageList("bookmarks");
            // Each list is read exactly once here, because ReadFromFile appends and a second call
            // would duplicate the entries.
            Bookmarks.ReadFromFile();
            Recent = new PageList("recent");
            Recent.ReadFromFile();
            QuizResults = new QuizResultsCollection("quizResults");
            QuizResults.ReadFromFile();

            // Every start shows the book's contents, whatever page was stored last time.
            Storage.Put<bool>("IsCurrentPageChanged", true);
            Storage.Put("CurrentPage", PageInfo.HomePage.ToSettingString());

            CurrentMainPage = new MainPage();
            MainPage = Utility.GetNavigationPage(CurrentMainPage);
            // Stored statically so code outside App can push pages onto the main navigation stack.
            NavigationUtils.MainPageNavigation = MainPage.Navigation;
        }

        public static Page GetSearchPage()
        {
            return Utility.GetNavigationPage(new SearchPage(), GardariaLocalizer.GetString("Search"));
        }

        public static Page GetBookmarksPage()
        {
            return Utility.GetNavigationPage(new BookmarksPage(), GardariaLocalizer.GetString("BookmarksPageName"));
        }

        public static Page GetSettingsPage()
        {
            return Utility.GetNavigationPage(new SettingsPage(), GardariaLocalizer.GetString("SettingsPageName"));
        }

        public static Page GetUserProgressPage()
        {
            return Utility.GetNavigationPage(new UserProgressPage(), GardariaLocalizer.GetString("UserProgressPageName"));
        }

        public static Page GetRatePage()
        {
            return Utility.GetNavigationPage(new RatePage(), "", true);
        }

        public static Page GetQuizPage(QuizData quiz)
        {
            return Utility.GetNavigationPage(new QuizPage(quiz), GardariaLocalizer.GetString("Quiz"), true);
        }

        /// <summary>
        /// Opens the word's article; before the database is ready the search waits for it.
        /// </summary>
        public static void SearchText(string text, bool isDeepLink = false)
        {
            var app = (App)Current;
            // The check and the subscription share the lock that is held while IsDbInitialized is
            // set, so the flag cannot turn true between them and the handler miss the event.
            lock (app)
            {
                if (!app.IsDbInitialized)
                {
                    // Declared as null first so the lambda can refer to itself and unsubscribe;
                    // each queued search therefore runs once.
                    EventHandler handler = null;
                    handler = (o, e) =>
                    {
                        app.DbInitialized -= handler;
                        InternalSearchText(text, isDeepLink);
                    };
                    app.DbInitialized += handler;
                    return;
                }
            }
            InternalSearchText(text, isDeepLink);
        }

        private static void InternalSearchText(string text, bool isDeepLink)
        {
            // Posted to the main thread because the call may come from the DbInitialized handler,
            // which runs on whatever thread raised the event.
            Device.BeginInvokeOnMainThread(() =>
            {
                CurrentMainPage.ViewModel.CurrentPage = new PageInfo { Word = text, SearchMode = SearchMode.Regular, NeedsCheck = true };
                CurrentMainPage.ViewModel.OpenPage(isDeepLink);
            });
        }

        public static void FindInPage(string text)
        {
            // Unlike the searches, this runs at once on the calling thread.
            CurrentMainPage.ViewModel.FindInPage(text);
        }

        public static void OpenHomepage(bool isDeepLink = false)
        {
            // Assigns the shared HomePage instance, so changes to CurrentPage's fields would also
            // change PageInfo.HomePage.
            CurrentMainPage.ViewModel.CurrentPage = PageInfo.HomePage;
            CurrentMainPage.ViewModel.OpenPage(isDeepLink);
        }

        public static void ShareText(string text)
        {
            CurrentMainPage.ViewModel.ShareText(text);
        }

        public static void OpenSearch()
        {
            Device.BeginInvokeOnMainThread(() => CurrentMainPage.ViewModel.OpenSearchPage());
        }

        public void OnDbInitialized()
        {
            // The sender is the current Application rather than this instance.
            DbInitialized?.Invoke(Current, EventArgs.Empty);
        }

        public void OnPageChanged(PageInfo pageInfo)
        {
            PageChanged?.Invoke(Current, pageInfo);
        }
    }
}
