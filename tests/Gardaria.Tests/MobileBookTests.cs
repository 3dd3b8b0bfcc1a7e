using Xunit;

namespace Gardaria.Tests
{
    /// <summary>
    /// MobileBook's jobs, each run from the app's start on the device (first run: the sample book is copied),
    /// as a user would. Pages come from the book's database on a background thread, so the user waits a
    /// moment (a second) after opening one.
    /// </summary>
    public class MobileBookTests
    {
        private static readonly string App = Apps.Bin("006_Gardaria", "Gardaria.MobileBook.Droid.dll");

        private const string Contents = "\"Complete English Grammar Rules Search the book... Contents Nouns Pronouns Verbs Adjectives Adverbs";
        private const string Nouns = "\"Nouns A noun is a word that names a person";
        private const string Pronouns = "\"Pronouns A pronoun takes the place of a noun";
        private const string Verbs = "\"Verbs A verb expresses an action or a state";

        /// <summary>The screens printed after each command, the first one being the start.</summary>
        private static string[] Run(params string[] commands)
        {
            var output = Apps.OnDevice(App, Apps.NewDataDir(), null, commands);
            Assert.DoesNotContain("crash:", output);
            Assert.DoesNotContain("device:", output);
            return output.Split("\n> ");
        }

        [Fact]
        public void Start_ShowsTheContents()
        {
            var steps = Run();
            Assert.Contains("activity: MainActivity \"Grammar\"\nnavigation: MainPage \"Grammar\"\n", steps[0]);
            Assert.Contains("HybridWebView #ContentWebView url=file:///android_asset/ " + Contents, steps[0]);
            Assert.Contains("menu: Search | Add bookmark | Contents | Back | Bookmarks | My progress | Font size | Share | Settings", steps[0]);
        }

        [Fact]
        public void ReadAnArticle_FromTheContents_ThenItsLink()
        {
            var steps = Run("tap Nouns", "wait", "tap pronoun", "wait");
            Assert.Contains(Nouns, steps[2]);
            Assert.Contains("A word that stands in for a noun is a pronoun. Copyright", steps[2]);
            Assert.Contains("Label #ArticleNumberLabel \"2\"", steps[2]);
            Assert.Contains(Pronouns, steps[4]);
        }

        [Fact]
        public void NextAndPrevious_TurnThePages()
        {
            var steps = Run("tap Next", "wait", "tap Next", "wait", "tap Prev", "wait");
            Assert.Contains(Nouns, steps[2]);
            Assert.Contains(Pronouns, steps[4]);
            Assert.Contains("Label #ArticleNumberLabel \"3\"", steps[4]);
            Assert.Contains(Nouns, steps[6]);
        }

        // The fifth page opened brings the rate prompt, which the user closes (it goes a moment later).
        [Fact]
        public void Back_ReturnsThroughTheHistory_ThenLeaves()
        {
            var steps = Run("tap Verbs", "wait", "tap adverbs", "wait", "back", "wait", "back", "wait", "tap Close", "wait", "back");
            Assert.Contains("\"Adverbs An adverb describes a verb", steps[4]);
            Assert.Contains(Verbs, steps[6]);
            Assert.Contains("modal: RatePage", steps[8]);
            Assert.Contains(Contents, steps[10]);
            Assert.Contains("app: finished", steps[11]);
        }

        [Fact]
        public void SearchPage_SuggestsRecentAndSearchesByMode()
        {
            var steps = Run("menu Search", "type SearchBar ad", "wait", "item SuggestionsListView 1", "wait", "menu Search",
                "menu Regular", "tap Contains", "type SearchBar verb", "enter", "wait", "tap adverb", "wait");
            Assert.Contains("navigation: MainPage \"Grammar\" > SearchPage \"Search\"", steps[1]);
            Assert.Contains("[0] TextCell \"adjective\"\n    [1] TextCell \"Adjectives\"\n    [2] TextCell \"adverb\"\n    [3] TextCell \"Adverbs\"\n",
                steps[3]);
            Assert.Contains("\"Adjectives An adjective describes a noun", steps[5]);
            Assert.Contains("GardariaSearchBar #SearchBar \"\"", steps[6]);
            Assert.Contains("[0] TextCell \"Adjectives\"\n", steps[6]);
            Assert.Contains("dialog: AlertDialog \"Search mode\"", steps[7]);
            Assert.Contains("menu: Contains", steps[8]);
            Assert.Contains("\"verb Topics containing verb action verb adverb Adverbs verb Verbs Copyright", steps[11]);
            Assert.Contains("\"Adverbs (Redirected from adverb) An adverb describes a verb", steps[13]);
        }

        [Fact]
        public void Bookmarks_AddListOpenDelete()
        {
            var steps = Run("tap Verbs", "wait", "menu Add bookmark", "tap Next", "wait", "menu Add bookmark", "menu Bookmarks",
                "item BookmarksListView 1", "wait", "menu Bookmarks", "tap DeleteBookmark", "tap Yes");
            Assert.Contains("navigation: MainPage \"Grammar\" > BookmarksPage \"Bookmarks\"", steps[7]);
            Assert.Matches("\\[0\\] ViewCell\n.*\n *Label \"Adjectives\"\n.*\n *\\[1\\] ViewCell\n.*\n *Label \"Verbs\"", steps[7]);
            Assert.Contains("navigation: MainPage \"Grammar\"\n", steps[9]);
            Assert.Contains(Verbs, steps[9]);
            Assert.Contains("TextView #android:message \"Remove \"Adjectives\" from bookmarks?\"", steps[11]);
            Assert.Matches("\\[0\\] ViewCell\n.*\n *Label \"Verbs\"", steps[12]);
            Assert.DoesNotContain("Adjectives", steps[12]);
        }
    }
}
