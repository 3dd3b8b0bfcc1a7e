using Xunit;

namespace Gardaria.Tests
{
    /// <summary>
    /// MobiDic's jobs, each run from the app's start on the device (first run: the sample dictionary is
    /// copied), as a user would. The online dictionary cannot be reached from here, so the user turns
    /// on "Stay offline" from the menu and the pages come from the sample dictionary.
    /// </summary>
    public class MobiDicTests
    {
        private static readonly string App = Apps.Bin("004_Gardaria", "Gardaria.MobiDic.Droid.dll");

        /// <summary>The screens printed after each command, the first one being the start.</summary>
        private static string[] Run(params string[] commands)
        {
            var output = Apps.OnDevice(App, Apps.NewDataDir(), null, commands);
            Assert.DoesNotContain("crash:", output);
            Assert.DoesNotContain("device:", output);
            return output.Split("\n> ");
        }

        private static string Search(string word) => "type SearchBar " + word;

        [Fact]
        public void Start_ShowsTheHomePage_OfflineToo()
        {
            var steps = Run("menu Stay offline");
            Assert.StartsWith("activity: MainActivity \"Arabic\"\nnavigation: MainPage\n", steps[0]);
            Assert.Contains("HybridWebView #ContentWebView url=http://www.lexicon-portal.example/_/mdict-hp.aspx", steps[0]);
            Assert.Contains("menu: Add to bookmarks | Stay offline | Remove ads", steps[0]);
            Assert.Contains("Label #PanelCaption \"Offline mode. Tap to go online.\"", steps[1]);
            Assert.Contains("url=file:///android_asset/ \"Arabic Dictionary by Gardaria Type a word here", steps[1]);
        }

        // A look-up runs on a background thread: the user waits a moment (a second) for its page.
        [Fact]
        public void LookUp_FromSuggestions_ShowsTheArticle_AndTheWordIsRecent()
        {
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
            var steps = Run("menu Stay offline", "tap OpenSearch", Search("garedn"), "enter", "wait", "tap garden", "wait");
            Assert.Contains("\"garedn Word not found. Did you mean: garden Copyright", steps[5]);
            Assert.Contains("\"garden noun حَدِيقة (ḥadīqa)", steps[7]);
        }

        [Fact]
        public void StartsWithSearch_ListsTheWords()
        {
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
    }
}
