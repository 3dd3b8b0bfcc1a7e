/*
 * Runs the dictionary app end to end on a simulated device. Each test starts the app in a data
 * directory, feeds it commands (taps, menu choices, typing, waits, back presses, text selections)
 * and gets back one printed screen per step. Run always uses a new data directory, while RunIn
 * lets a test reuse one across two starts. Screens are indexed by step: index 0 is the start and
 * index n follows the nth command, so adding or removing a command shifts every later index. The
 * purchase-restore test instead runs the store code in this process, on a UI thread entered
 * through the host, and restores the synchronization context afterwards.
 */
using System.IO;
using System.Threading;
using Gardaria.Core;
using Gardaria.MobiDic.CommonShared.Android;
using Gardaria.MobiDic.Utils;
using Xamarin.InAppBilling;
using Xunit;
using Host = AndroidHost.Platform;

namespace Gardaria.Tests
{
    /// <summary>
    /// MobiDic's jobs, each run from the app's start on the device (first run: the sample dictionary is
    /// copied), as a user would. The device has no internet, so the pages come from the sample
    /// dictionary (some tests turn on "Stay offline" from the menu first).
    /// </summary>
    public class MobiDicTests
    {
        /// <summary>
        /// Path to the app's built assembly, resolved once for every test.
        /// </summary>
        private static readonly string App = Apps.Bin("Gardaria.MobiDic.Droid", "Gardaria.MobiDic.Droid.dll");

        /// <summary>The screens printed after each command, the first one being the start.</summary>
        private static string[] Run(params string[] commands) => RunIn(Apps.NewDataDir(), commands);

        /// <summary>
        /// The output is split on a newline followed by the prompt, so element 0 is what the app
        /// showed before any command and element i follows command i.
        /// </summary>
        private static string[] RunIn(string dataDir, params string[] commands)
        {
            var output = Apps.OnDevice(App, dataDir, null, commands);
            // Any crash or device line fails the test before any screen is checked.
            Assert.DoesNotContain("crash:", output);
            Assert.DoesNotContain("device:", output);
            return output.Split("\n> ");
        }

        /// <summary>
        /// Builds the command that types a word into the search bar.
        /// </summary>
        private static string Search(string word) => "type SearchBar " + word;

        // The device has no internet: the online page fails, and the page comes from the sample dictionary.
        [Fact]
        public void Start_ShowsTheHomePage_OfflineToo()
        {
            // Step 0 is before any command: the online home page is asked for, fails, and the
            // offline page shows with a retry caption. After Stay offline (step 1) the caption
            // changes and the no-internet text is gone, while the offline page stays.
            var steps = Run("menu Stay offline");
            Assert.StartsWith("web: http://www.lexicon-portal.example/_/mdict-hp.aspx?GardariaUA=", steps[0]);
            Assert.Contains("Label #PanelCaption \"No Internet connection: showing the offline dictionary. Tap to retry.\"", steps[0]);
            Assert.Contains("url=file:///android_asset/ \"Arabic Dictionary by Gardaria Type a word here", steps[0]);
            Assert.Contains("menu: Settings | Add to bookmarks | Stay offline | Remove ads", steps[0]);
            Assert.Contains("Label #PanelCaption \"Offline mode. Tap to go online.\"", steps[1]);
            Assert.DoesNotContain("No Internet", steps[1]);
            Assert.Contains("url=file:///android_asset/ \"Arabic Dictionary by Gardaria Type a word here", steps[1]);
        }

        // A look-up runs on a background thread: the user waits a moment (a second) for its page.
        [Fact]
        public void LookUp_FromSuggestions_ShowsTheArticle_AndTheWordIsRecent()
        {
            // Steps: 2 after tapping the search box, 4 after typing and waiting (suggestions), 6
            // after choosing the first suggestion and waiting, 7 after going home, and 8 back on
            // search, where "house" now heads the recent list under an empty search bar.
            var steps = Run("menu Stay offline", "tap Type a word here", Search("hou"), "wait", "item SuggestionsListView 0", "wait", "menu home", "tap OpenSearch");
            Assert.Contains("navigation: MainPage > SearchPage", steps[2]);
            Assert.Contains("[0] TextCell \"house\"\n", steps[4]);
            Assert.Contains("[1] TextCell \"houses\"\n", steps[4]);
            Assert.Contains("navigation: MainPage\n", steps[6]);
            Assert.Contains("\"house noun بَيْت (bayt); plural بُيُوت (buyūt)", steps[6]);
            Assert.Contains("\"Arabic Dictionary by Gardaria Type a word here", steps[7]);
            Assert.Contains("GardariaSearchBar #SearchBar \"\"", steps[8]);
            Assert.Contains("[0] TextCell \"house\"\n", steps[8]);
        }

        [Fact]
        public void MisspeltWord_ShowsNotFound_WithDidYouMean()
        {
            // Step 5 is the not-found page offering the corrected spelling; tapping it (6) and
            // waiting gives the article at 7.
            var steps = Run("menu Stay offline", "tap OpenSearch", Search("garedn"), "enter", "wait", "tap garden", "wait");
            Assert.Contains("\"garedn Word not found. Did you mean: garden Copyright", steps[5]);
            Assert.Contains("\"garden noun حَدِيقة (ḥadīqa)", steps[7]);
        }

        [Fact]
        public void StartsWithSearch_ListsTheWords()
        {
            // The Word menu opens a dialog of search modes (3); choosing Starts with makes it the
            // menu's mode (4). The result at 7 lists every matching word, and tapping one opens
            // its article (9).
            var steps = Run("menu Stay offline", "tap OpenSearch", "menu Word", "tap Starts with", Search("boo"), "enter", "wait", "tap booklet", "wait");
            Assert.Contains("dialog: AlertDialog \"Search\"", steps[3]);
            Assert.Contains("TextView \"Starts with\"", steps[3]);
            Assert.Contains("menu: Starts with", steps[4]);
            Assert.Contains("\"boo Words starting with boo book booklet booklets books bookshop bookshops Copyright", steps[7]);
            Assert.Contains("\"booklet noun كُتَيِّب (kutayyib)", steps[9]);
        }

        [Fact]
        public void Back_ReturnsThroughTheHistory_ThenLeaves()
        {
            // A plural redirects to its base article, which links to related words (5). Going back
            // from the second article brings up the rate prompt (9); after it is dismissed the
            // earlier article shows (10). Back then reaches the home page (11), and a last back
            // ends the app (12).
            var steps = Run("menu Stay offline", "tap OpenSearch", Search("books"), "enter", "wait", "tap library", "wait",
                "back", "wait", "tap Not now", "back", "back");
            Assert.Contains("\"book (Redirected from books) noun كِتاب (kitāb)", steps[5]);
            Assert.Contains("See also: library, bookshop, read", steps[5]);
            Assert.Contains("\"library noun مَكْتَبة (maktaba)", steps[7]);
            Assert.Contains("modal: RatePage", steps[9]);
            Assert.Contains("\"book (Redirected from books) noun", steps[10]);
            Assert.Contains("\"Arabic Dictionary by Gardaria Type a word here", steps[11]);
            Assert.Contains("app: finished", steps[12]);
        }

        // ---- bookmarks, recent, settings ----
        [Fact]
        public void Bookmark_AddedOnTheMainPage_OpensFromTheBookmarksPage_AndIsRemovedOnTheMainPage()
        {
            // The bookmarks page lists the saved word (8) and opens it on the main page (10). Add
            // to bookmarks on a page already saved asks to remove it (11); once the only bookmark
            // is gone, the Bookmarks entry in settings is disabled (13).
            var steps = Run("tap OpenSearch", Search("house"), "enter", "wait", "menu Add to bookmarks", "menu home",
                "menu Settings", "tap Bookmarks", "item BookmarksListView 0", "wait", "menu Add to bookmarks", "tap Yes", "menu Settings");
            Assert.Contains("navigation: MainPage > SettingsPage > BookmarksPage", steps[8]);
            Assert.Contains("Label \"house\"\n", steps[8]);
            Assert.Contains("menu: Remove all bookmarks", steps[8]);
            Assert.Contains("navigation: MainPage\n", steps[10]);
            Assert.Contains("\"house noun", steps[10]);
            Assert.Contains("TextView #android:message \"Remove \"house\" from bookmarks?\"", steps[11]);
            Assert.Contains("GardariaTextCell \"Bookmarks\" (disabled)", steps[13]);
        }

        [Fact]
        public void BookmarksPage_DeletesOne_ThenClearsAll()
        {
            // Two words are bookmarked, and the newest is listed first, so "book" comes before
            // "house" (13) and the first delete button belongs to "book" (14). After confirming,
            // only "house" is left (15). Removing all returns to the main page (17) and leaves the
            // Bookmarks entry disabled (18).
            var steps = Run("tap OpenSearch", Search("house"), "enter", "wait", "menu Add to bookmarks", "menu home", "tap OpenSearch", Search("book"), "enter",
                "wait", "menu Add to bookmarks", "menu Settings", "tap Bookmarks", "tap DeleteBookmark", "tap Yes", "menu Remove all bookmarks", "tap Yes", "menu Settings");
            Assert.Matches(@"Label ""book""\n[\s\S]*\[1\][\s\S]*Label ""house""\n", steps[13]);
            Assert.Contains("\"Remove \"book\" from bookmarks?\"", steps[14]);
            Assert.Contains("Label \"house\"\n", steps[15]);
            Assert.DoesNotContain("\"book\"", steps[15]);
            Assert.Contains("dialog: AlertDialog \"Remove all bookmarks\"", steps[16]);
            Assert.Contains("navigation: MainPage\n", steps[17]);
            Assert.Contains("GardariaTextCell \"Bookmarks\" (disabled)", steps[18]);
        }

        [Fact]
        public void RecentWords_OnTheSearchPage_AreClearedInSettings()
        {
            // A word that was looked up is listed on the search page (6); clearing recent pages
            // after confirming (9) leaves the suggestions list with no cells at all (12).
            var steps = Run("tap OpenSearch", Search("house"), "enter", "wait", "menu home", "tap OpenSearch", "back",
                "menu Settings", "tap Clear recent pages", "tap Yes", "back", "tap OpenSearch");
            Assert.Contains("[0] TextCell \"house\"", steps[6]);
            Assert.Contains("TextView #android:message \"Clear all recent pages?\"", steps[9]);
            Assert.Contains("GardariaListView #SuggestionsListView\n", steps[12]);
            Assert.DoesNotContain("TextCell", steps[12]);
        }

        [Fact]
        public void Settings_FontSizeAppliesToThePage_HomePageLeavesTheWord()
        {
            // The font size starts at 16 in a 12..24 range (5). The new size is applied to the
            // open page through a script that checks the page has the function (7), and it is kept
            // in settings (8). Home page returns the main page to its start content (9).
            var steps = Run("tap OpenSearch", Search("house"), "enter", "wait", "menu Settings", "type FontSizeSlider 20", "back", "menu Settings", "tap Home page");
            Assert.Contains("Slider #FontSizeSlider 16 (12..24)", steps[5]);
            Assert.Contains("GardariaTextCell \"Home page\"\n", steps[5]);
            Assert.Contains("script: (function() { try { if (typeof changeTextSize == 'function') changeTextSize(20); }", steps[7]);
            Assert.Contains("Slider #FontSizeSlider 20 (12..24)", steps[8]);
            Assert.Contains("navigation: MainPage\n", steps[9]);
            Assert.Contains("\"Arabic Dictionary by Gardaria Type a word here", steps[9]);
        }

        [Fact]
        public void Settings_ShareRateOtherAppsAndFeedback_GoToOtherApps()
        {
            // Each settings entry leaves the app through an intent: a share chooser, a store page,
            // a publisher search in the store and a mail chooser whose subject names the app and
            // its version.
            var steps = Run("menu Settings", "tap Share app", "tap Rate us", "tap Our other apps", "tap Send feedback");
            Assert.Contains("intent: chooser \"Share app\" android.intent.action.SEND type=text/plain {android.intent.extra.TEXT=Arabic Dictionary by Gardaria for Android: https://play.google.com/store/apps/details?id=com.gardaria.ardict}", steps[2]);
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.gardaria.ardict", steps[3]);
            Assert.Contains("intent: android.intent.action.VIEW market://search?q=pub:", steps[4]);
            Assert.Contains("intent: chooser \"Send feedback\" android.intent.action.SEND type=message/rfc822 {android.intent.extra.EMAIL=[support@lexicon-portal.example], android.intent.extra.SUBJECT=Arabic Dictionary 1.0.0 feedback", steps[5]);
        }

        // ---- offline and online ----
        [Fact]
        public void StayOffline_FromTheMenuAndSettings_TheOnlinePageIsTriedWhenOff()
        {
            // Tapping the caption while online retries the home page (1); while offline mode is
            // on, no web request is made at all (5). Tapping the caption turns the mode off, so
            // the word's online page is asked for (7), fails, and the offline article shows (8).
            // The settings switch shows the mode off (9), then on after a tap (10), and the
            // caption follows it (11).
            var steps = Run("tap PanelCaption", "menu Stay offline", "tap OpenSearch", Search("house"), "enter", "wait", "tap PanelCaption", "tap Not now",
                "menu Settings", "tap Stay offline", "back");
            Assert.Contains("web: http://www.lexicon-portal.example/_/mdict-hp.aspx?GardariaUA=", steps[1]);
            Assert.Contains("\"No Internet connection: showing the offline dictionary. Tap to retry.\"", steps[1]);
            Assert.DoesNotContain("web:", steps[5]);
            Assert.Contains("Offline mode. Tap to go online.", steps[5]);
            Assert.Contains("web: http://ar.lexicon-portal.example/_/mdict.aspx?h=1&word=house&GardariaUA=", steps[7]);
            Assert.Contains("No Internet connection", steps[8]);
            Assert.Contains("\"house noun", steps[8]);
            Assert.Contains("GardariaSwitchCell \"Stay offline\" [ ]", steps[9]);
            Assert.Contains("GardariaSwitchCell \"Stay offline\" [x]", steps[10]);
            Assert.Contains("Offline mode. Tap to go online.", steps[11]);
            Assert.DoesNotContain("No Internet", steps[11]);
        }

        // ---- the page: find, selection, sound ----
        // The web view runs no script: find in page is followed to the script it is given, and the
        // match count, which the script would send back, stays unknown (the arrows wait for it).
        [Fact]
        public void FindInPage_FromASelection_StartsAndEndsTheSearchOnThePage()
        {
            // Selecting text offers Find in page among the actions (5). Choosing it hands the
            // selection to the page script and shows the find panel, with the next arrow disabled
            // (6). Closing the panel (8) ends the search in the script, resets the page margin and
            // removes the panel.
            var steps = Run("tap OpenSearch", Search("house"), "enter", "wait", "select big house", "menu Find in page", "back", "tap CloseImageButton");
            Assert.Contains("action mode: Copy | Share | Look up | Find in page", steps[5]);
            Assert.Contains("mkSearchEngine.startSearch('big house'); ; } catch(e) {} })();", steps[6]);
            Assert.Contains("FindInPagePanel #FindInPageResultPanel\n    Label #SearchWord \"big house\" (disabled)", steps[6]);
            Assert.Contains("Image #GoToNextImageButton <find_next.png> (disabled)", steps[6]);
            Assert.Contains("script: mkSearchEngine.endSearch(); document.documentElement.style.marginTop = 0;", steps[8]);
            Assert.DoesNotContain("FindInPagePanel", steps[8]);
        }

        [Fact]
        public void Selection_IsSharedWithThePageAddress_AndCopied()
        {
            // Share sends the selected text together with the page address (6); Copy puts the
            // selection on the clipboard (8).
            var steps = Run("tap OpenSearch", Search("house"), "enter", "wait", "select bayt", "menu Share", "select kabīr", "menu Copy");
            Assert.Contains("intent: chooser \"Share page\" android.intent.action.SEND type=text/plain {android.intent.extra.TEXT=bayt: http://ar.lexicon-portal.example/house}", steps[6]);
            Assert.Contains("clipboard: kabīr", steps[8]);
        }

        [Fact]
        public void Pronunciation_PlaysItsSound()
        {
            // Tapping Listen on the article plays a sound from its URL.
            var steps = Run("tap OpenSearch", Search("water"), "enter", "wait", "tap Listen");
            Assert.Contains("sound: http://img.lexicon-portal.example/pron/ar/maa.mp3", steps[5]);
        }

        // ---- remove ads, rate, first run ----
        // The store answers unpaid: the purchase is offered and cancelled, restore finds nothing, and
        // the ads stay (the pages are still asked for with ads: the "1" after the first start's time).
        [Fact]
        public void RemoveAds_PurchaseIsCancelled_RestoreFindsNothing_AdsStay()
        {
            // The purchase is offered (2), yet the Remove ads menu entry is still there
            // afterwards. Restore reports nothing found both from the menu (4) and from settings
            // (8). The last tap reloads the home page so that its request can be checked (11).
            var steps = Run("menu Remove ads", "tap Remove ads", "menu Remove ads", "tap Restore previous purchase", "tap OK",
                "menu Settings", "tap Remove ads", "tap Restore previous purchase", "tap OK", "back", "tap PanelCaption");
            Assert.Contains("TextView \"Restore previous purchase\"", steps[1]);
            Assert.Contains("intent: billing buy remove_ads", steps[2]);
            Assert.Contains("menu: Settings | Add to bookmarks | Stay offline | Remove ads", steps[2]);
            Assert.Contains("TextView #android:message \"No previous purchase was found.\"", steps[4]);
            Assert.Contains("GardariaTextCell #RemoveAdsCell \"Remove ads\"", steps[6]);
            Assert.Contains("TextView #android:message \"No previous purchase was found.\"", steps[8]);
            Assert.Matches(@"web: http://www\.lexicon-portal\.example/_/mdict-hp\.aspx\?GardariaUA=\+%2F%2Fen%2F[\d.]+%2F1%2F", steps[11]);
        }

        // Only a test may make the store own remove-ads: here, in this process, without the device.
        [Fact]
        public void RemoveAds_OwnedByTheAccount_IsFoundByRestore()
        {
            // The current synchronization context is saved so that whatever EnterUiThread installs
            // does not outlive the test; finally also clears the owned product so later tests see
            // an unpaid store.
            var context = SynchronizationContext.Current;
            Store.Own("remove_ads");
            try
            {
                Host.EnterUiThread();
                var store = new AndroidInAppPurchases(null);
                // Only the purchase factory yields an object; the other factories return null.
                Infrastructure.Initialize(null, () => store, () => null, () => null, () => null);
                string title = null;
                bool? restored = null;
                // Restore is started inside the product callback, because it needs the product
                // first; both results are checked only after Host.Settle.
                Purchasing.GetInAppProduct("remove_ads", product =>
                {
                    title = product.Title;
                    Purchasing.RestoreProduct(product, done => restored = done);
                });
                Host.Settle();
                Assert.Equal("remove_ads", title);
                Assert.True(restored);
            }
            finally
            {
                Store.Clear();
                SynchronizationContext.SetSynchronizationContext(context);
            }
        }

        [Fact]
        public void RatePage_ComesOnTheFifthPage_FiveStarsOpensTheStore_AndItComesNoMore()
        {
            // No rate page shows through the first look-ups (9); opening "library" brings it up
            // (10). Five stars opens the store page and closes the prompt (11), and going back
            // through the history afterwards (13, 14) never shows it again.
            var steps = Run("tap OpenSearch", Search("house"), "enter", "wait", "menu home", "tap OpenSearch", Search("book"), "enter", "wait",
                "tap library", "tap Rate 5 stars", "back", "wait", "back");
            Assert.DoesNotContain("RatePage", steps[9]);
            Assert.Contains("modal: RatePage\n  Label \"Rate us\"", steps[10]);
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.gardaria.ardict", steps[11]);
            Assert.DoesNotContain("RatePage", steps[11]);
            Assert.Contains("\"book noun", steps[13]);
            Assert.DoesNotContain("RatePage", steps[13] + steps[14]);
        }

        [Fact]
        public void FirstRun_CopiesTheDictionary_AndCopiesItAgainWhenItIsGone()
        {
            // One data directory is reused for two starts: the first copies the dictionary
            // database into the app's documents folder; after that file is deleted, the second
            // start copies it again, and a look-up still works. Index 4 is the screen after the
            // wait.
            var dataDir = Apps.NewDataDir();
            var db = Path.Combine(dataDir, "com.gardaria.ardict", "files", "Documents", "Dict.db3");
            var first = RunIn(dataDir, "tap OpenSearch", Search("sun"), "enter", "wait");
            Assert.True(File.Exists(db));
            Assert.Contains("\"sun noun", first[4]);
            File.Delete(db);
            var second = RunIn(dataDir, "tap OpenSearch", Search("moon"), "enter", "wait");
            Assert.True(File.Exists(db));
            Assert.Contains("\"moon noun", second[4]);
        }
    }
}
