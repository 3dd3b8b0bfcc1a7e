/*
 * Drives MobileBook through its user's tasks, each run a fresh device process fed a list of
 * commands. RunIn fails the test on any crash or device line and splits the output, so index 0 is
 * the start screen and index k is what the k-th command printed, "wait" included. The assertions
 * count commands to pick their screen. Most tests start in a new data folder; the quiz tests reuse
 * one, to see a saved result again or to rebuild the book between runs.
 */
using System.Diagnostics;
using System.IO;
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
        private static readonly string App = Apps.Bin("Gardaria.MobileBook.Droid", "Gardaria.MobileBook.Droid.dll");

        /// <summary>
        /// The page's text is printed after an opening quote, so each prefix must match from the
        /// page's first word.
        /// </summary>
        private const string Contents = "\"Complete English Grammar Rules Search the book... Contents Nouns Pronouns Verbs Adjectives Adverbs";
        private const string Nouns = "\"Nouns A noun is a word that names a person";
        private const string Pronouns = "\"Pronouns A pronoun takes the place of a noun";
        private const string Verbs = "\"Verbs A verb expresses an action or a state";

        /// <summary>The screens printed after each command, the first one being the start.</summary>
        private static string[] Run(params string[] commands) => RunIn(Apps.NewDataDir(), commands);

        private static string[] RunIn(string dataDir, params string[] commands)
        {
            var output = Apps.OnDevice(App, dataDir, null, commands);
            Assert.DoesNotContain("crash:", output);
            Assert.DoesNotContain("device:", output);
            // Splitting at each new line's "> " prompt gives the start screen first, then one
            // screen per command.
            return output.Split("\n> ");
        }

        /// <summary>Builds the sample book, changed, over the copy that the first start made.</summary>
        private static void ReplaceBook(string dataDir, System.Func<string, string> change)
        {
            var source = Path.Combine(dataDir, "book.txt");
            File.WriteAllText(source, change(File.ReadAllText(Path.Combine(Apps.Root, "tests", "DictBuilder", "book.txt"))));
            // The book is written over the copy the app made in its Documents folder, under its
            // package name, on its first start.
            var db = Path.Combine(dataDir, "ie.gardaria.book.grammar", "files", "Documents", "Dict.db3");
            // DictBuilder's book mode rebuilds the database in place, and WaitForExit keeps the
            // next run from opening a half-written file.
            Process.Start("dotnet", new[] { Apps.Bin("tests/DictBuilder", "DictBuilder.dll"), "book", source, db }).WaitForExit();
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
            // Commands 1 to 4 give steps 1 to 4; each wait gives the background load its second,
            // so the pages are checked at steps 2 and 4.
            var steps = Run("tap Nouns", "wait", "tap pronoun", "wait");
            Assert.Contains(Nouns, steps[2]);
            Assert.Contains("A word that stands in for a noun is a pronoun. Copyright", steps[2]);
            // Nouns is article 2, because the contents count as article 1.
            Assert.Contains("Label #ArticleNumberLabel \"2\"", steps[2]);
            Assert.Contains(Pronouns, steps[4]);
        }

        [Fact]
        public void NextAndPrevious_TurnThePages()
        {
            // From the contents, Next opens Nouns (2) and then Pronouns (3); Prev goes back to
            // Nouns.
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
            // The pages opened are the contents, Verbs, Adverbs, Verbs (back) and the contents
            // (back); the last is the fifth, so the prompt shows at step 8. Once it is closed, a
            // back at the contents ends the app.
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
            // Step 3 lists the names starting with "ad", alternate forms and headwords together,
            // and item 1 ("Adjectives") opens that article at step 5.
            Assert.Contains("navigation: MainPage \"Grammar\" > SearchPage \"Search\"", steps[1]);
            Assert.Contains("[0] TextCell \"adjective\"\n    [1] TextCell \"Adjectives\"\n    [2] TextCell \"adverb\"\n    [3] TextCell \"Adverbs\"\n",
                steps[3]);
            Assert.Contains("\"Adjectives An adjective describes a noun", steps[5]);
            // Reopened, the search bar is empty and the list offers the recent page, Adjectives,
            // first.
            Assert.Contains("GardariaSearchBar #SearchBar \"\"", steps[6]);
            Assert.Contains("[0] TextCell \"Adjectives\"\n", steps[6]);
            Assert.Contains("dialog: AlertDialog \"Search mode\"", steps[7]);
            Assert.Contains("menu: Contains", steps[8]);
            // In Contains mode, entering "verb" gives a results page of names containing it;
            // tapping the alternate name adverb opens Adverbs with a redirect note.
            Assert.Contains("\"verb Topics containing verb action verb adverb Adverbs verb Verbs Copyright", steps[11]);
            Assert.Contains("\"Adverbs (Redirected from adverb) An adverb describes a verb", steps[13]);
        }

        [Fact]
        public void Bookmarks_AddListOpenDelete()
        {
            var steps = Run("tap Verbs", "wait", "menu Add bookmark", "tap Next", "wait", "menu Add bookmark", "menu Bookmarks",
                "item BookmarksListView 1", "wait", "menu Bookmarks", "tap DeleteBookmark", "tap Yes");
            Assert.Contains("navigation: MainPage \"Grammar\" > BookmarksPage \"Bookmarks\"", steps[7]);
            // Next after Verbs is Adjectives, bookmarked second, and it is listed at [0], ahead of
            // Verbs.
            Assert.Contains("[0] ViewCell\n      Label \"Adjectives\"\n      Label #DeleteBookmark \"✕\"\n    [1] ViewCell\n      Label \"Verbs\"", steps[7]);
            Assert.Contains("navigation: MainPage \"Grammar\"\n", steps[9]);
            Assert.Contains(Verbs, steps[9]);
            // tap DeleteBookmark hits the first ✕, which is Adjectives' row, and the app asks
            // before removing it.
            Assert.Contains("TextView #android:message \"Remove \"Adjectives\" from bookmarks?\"", steps[11]);
            Assert.Contains("[0] ViewCell\n      Label \"Verbs\"", steps[12]);
            Assert.DoesNotContain("Adjectives", steps[12]);
        }

        // ---- quiz and progress: answers and questions show their colours (bg=): green right, red wrong ----
        [Fact]
        public void Quiz_AnswerReviewSummary_TheResultIsShownAgainWhenReopened()
        {
            var dataDir = Apps.NewDataDir();
            var steps = RunIn(dataDir, "tap Nouns", "wait", "tap Quiz", "tap happiness", "tap Next", "tap river", "tap Next",
                "tap Which noun is a proper noun?", "tap Summary", "tap Close");
            Assert.Contains("modal: QuizPage", steps[3]);
            Assert.Contains("Label #QuestionInfoLabel \"Question 1 of 2\"", steps[3]);
            Assert.Contains("Button #NextButton \"Next\" (disabled)", steps[3]);
            // A picked option shows grey, #CCCCCC, before the quiz is scored.
            Assert.Matches(@"\[1\] StackLayout bg=#CCCCCC\n *Image <option_selected.png>\n *Label ""happiness""", steps[4]);
            // happiness is right and river is wrong, so step 7, after the last Next, shows 1 of 2
            // and 50%, with question 1 green and question 2 red.
            Assert.Contains("Label #ScoreLabel \"Your score: 1 of 2\"\n      Label #ScorePercentageLabel \"50%\"", steps[7]);
            Assert.Matches(@"\[0\] StackLayout bg=#81C784\n *Label ""Which word is a noun\?""\n *\[1\] StackLayout bg=#EF9A9A\n *Label ""Which noun is a proper noun\?""", steps[7]);
            // Tapping a question in the summary reviews it: the picked river is red, the right
            // Shannon is green, and the bottom button now leads back to the Summary.
            Assert.Contains("Button #CloseBackButton \"Summary\"", steps[8]);
            Assert.Matches(@"\[0\] StackLayout bg=#EF9A9A\n *Image <option_selected.png>\n *Label ""river""\n *\[1\] StackLayout bg=#81C784\n *Image <option.png>\n *Label ""Shannon""", steps[8]);
            Assert.Contains("Label #ScoreLabel \"Your score: 1 of 2\"", steps[9]);
            Assert.DoesNotContain("modal:", steps[10]);
            // A second run in the same folder goes straight to the stored result when the quiz is
            // opened.
            var again = RunIn(dataDir, "tap Nouns", "wait", "tap Quiz");
            Assert.Contains("Label #ScoreLabel \"Your score: 1 of 2\"", again[3]);
            Assert.Contains("[1] StackLayout bg=#EF9A9A", again[3]);
        }

        // A stored quiz with a blank answer: a blank answer is left out, and so is the question whose fields an empty
        // answer shifts.
        [Fact]
        public void Quiz_AnAnswerOrQuestionThatDoesNotParseIsLeftOut()
        {
            var dataDir = Apps.NewDataDir();
            // The first start copies the sample book, which ReplaceBook then overwrites.
            RunIn(dataDir);
            // The first replacement leaves a blank option in question 1 and the second an empty
            // answer in question 2. Question 1 keeps its other options and question 2 goes, so the
            // quiz has 1 question and happiness moves from [1] to [0], unpicked (#EBEBEB).
            ReplaceBook(dataDir, book => book.Replace("a noun?$$$$quickly", "a noun?$$$$ ").Replace("noun?$$$$river", "noun?$$$$"));
            var steps = RunIn(dataDir, "tap Nouns", "wait", "tap Quiz", "tap happiness", "tap Next");
            Assert.Contains("Label #QuestionInfoLabel \"Question 1 of 1\"", steps[3]);
            Assert.Matches(@"\[0\] StackLayout bg=#EBEBEB\n *Image <option.png>\n *Label ""happiness""", steps[3]);
            Assert.Contains("Label #ScoreLabel \"Your score: 1 of 1\"", steps[5]);
        }

        [Fact]
        public void UserProgress_ShowsTheResults_OpensAnArticle_ClearsAll()
        {
            var steps = Run("tap Nouns", "wait", "tap Quiz", "tap happiness", "tap Next", "tap Shannon", "tap Next", "tap Close",
                "menu My progress", "tap Verbs", "wait", "menu My progress", "menu Clear all results", "tap Yes");
            Assert.Contains("navigation: MainPage \"Grammar\" > UserProgressPage \"My progress\"", steps[9]);
            // One of the 2 quizzes is taken, which gives the bar 0.5, while the total percentage,
            // 100%, comes from that one quiz's 2 of 2.
            Assert.Contains("Label #TotalPercentageLabel \"100%\"\n  ProgressBar 0.5\n  Label #TestsTakenLabel \"You took 1 quizzes out of 2\"", steps[9]);
            // A taken quiz's row is green (#C8E6C9); a row not taken is #F8F8F8 and says so.
            Assert.Contains("[0] ViewCell bg=#C8E6C9\n      Label \"Nouns\"\n      Label \"2 of 2 correct\"\n      Label \"100%\"", steps[9]);
            Assert.Contains("[1] ViewCell bg=#F8F8F8\n      Label \"Verbs\"\n      Label \"Not taken yet\"", steps[9]);
            // Tapping a row opens its article on the main page, with the progress page gone from
            // the navigation.
            Assert.Contains("navigation: MainPage \"Grammar\"\n", steps[11]);
            Assert.Contains(Verbs, steps[11]);
            Assert.Contains("TextView #android:message \"Clear all quiz results?\"", steps[13]);
            // After clearing, the figures go back to zero and Nouns shows as not taken.
            Assert.Contains("Label #TotalPercentageLabel \"0%\"\n  ProgressBar 0\n  Label #TestsTakenLabel \"You took 0 quizzes out of 2\"", steps[14]);
            Assert.Contains("[0] ViewCell bg=#F8F8F8\n      Label \"Nouns\"\n      Label \"Not taken yet\"", steps[14]);
        }

        // Closed ("later"), the prompt comes back on the 30th page; rated, it comes no more.
        [Fact]
        public void RatePage_OnTheFifthPage_LaterBringsItBackOnTheThirtieth_FiveStarsOpensTheStore()
        {
            // The start is page 1 and the four Nexts open pages 2 to 5, with the prompt at step 4;
            // then come Close and a wait.
            var pages = new System.Collections.Generic.List<string> { "tap Next", "tap Next", "tap Next", "tap Next", "tap Close", "wait" };
            // The twelve Prev/Next pairs open pages 6 to 29 at steps 7 to 30, none of them with
            // the prompt.
            for (int i = 0; i < 12; i++)
                pages.AddRange(new[] { "tap Prev", "tap Next" });
            // This Prev opens page 30, which brings the prompt back at step 31. Five stars sends
            // the store intent at step 32 or after the wait, and page 31 at step 35 has no prompt.
            pages.AddRange(new[] { "tap Prev", "tap Rate 5 stars", "wait", "tap Next", "wait" });
            var steps = Run(pages.ToArray());
            Assert.DoesNotContain("modal:", steps[3]);
            Assert.Contains("modal: RatePage\n  Label \"Rate us\"", steps[4]);
            for (int i = 6; i <= 30; i++)
                Assert.DoesNotContain("modal:", steps[i]);
            Assert.Contains("modal: RatePage", steps[31]);
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=ie.gardaria.book.grammar", steps[32] + steps[33]);
            Assert.DoesNotContain("modal:", steps[33] + steps[35]);
        }

        // ---- settings, font size ----
        [Fact]
        public void Settings_ItsCommands_OpenPagesAndOtherApps()
        {
            var steps = Run("tap Nouns", "wait", "menu Settings", "tap Share app", "tap Rate us", "tap More apps", "tap Send feedback",
                "tap My progress", "back", "tap Clear recent pages", "tap Yes", "tap Contents", "wait");
            // At step 3, Bookmarks is disabled because there are none yet.
            Assert.Contains("navigation: MainPage \"Grammar\" > SettingsPage \"Settings\"", steps[3]);
            Assert.Contains("GardariaTextCell \"Bookmarks\" (disabled)", steps[3]);
            // Commands 4 to 7 each send one intent, for share, rate, more apps and feedback, and
            // the settings page stays open.
            Assert.Contains("intent: chooser \"Share app\" android.intent.action.SEND type=text/plain {android.intent.extra.TEXT=Complete English Grammar Rules for Android: https://play.google.com/store/apps/details?id=ie.gardaria.book.grammar}", steps[4]);
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=ie.gardaria.book.grammar", steps[5]);
            Assert.Contains("intent: android.intent.action.VIEW market://search?q=pub:", steps[6]);
            Assert.Contains("intent: chooser \"Send feedback\" android.intent.action.SEND type=message/rfc822 {android.intent.extra.EMAIL=[developer@publisher.example], android.intent.extra.SUBJECT=Complete English Grammar Rules feedback 1.0.0", steps[7]);
            // My progress is pushed over Settings, and back returns to it.
            Assert.Contains("> SettingsPage \"Settings\" > UserProgressPage \"My progress\"", steps[8]);
            Assert.Contains("TextView #android:message \"Clear all recent pages?\"", steps[10]);
            Assert.Contains("GardariaTextCell \"Clear recent pages\" (disabled)", steps[11]);
            Assert.Contains("navigation: MainPage \"Grammar\"\n", steps[13]);
            Assert.Contains(Contents, steps[13]);
        }

        // The window's seek bar runs 0..100 for sizes 12..24: moving it previews, OK keeps, Cancel goes back.
        [Fact]
        public void FontSize_TheWindowAndTheSettingsSlider_SetThePagesTextSize()
        {
            var steps = Run("tap Nouns", "wait", "menu Font size", "type seekBar 50", "tap OK", "tap Next", "wait", "menu Font size",
                "type seekBar 100", "tap Cancel", "menu Settings", "type FontSizeSlider 14", "back", "tap Next", "wait");
            const string size = "script: (function() { try { if (typeof changeTextSize == 'function') changeTextSize(";
            // The bar opens at 33, which is where size 16 falls: (16 − 12) / 12 × 100 ≈ 33.
            Assert.Contains("dialog: AlertDialog\n  TextView #android:message \"Font size\"\n  SeekBar #seekBar 33/100", steps[3]);
            // Moving the bar to 50 previews 12 + 0.5 × 12 = 18 on the page at once.
            Assert.Contains(size + "18);", steps[4]);
            Assert.DoesNotContain("dialog:", steps[5]);
            // OK kept 18, so the next page gets it too.
            Assert.Contains(size + "18);", steps[6]);
            Assert.Contains("SeekBar #seekBar 50/100", steps[8]);
            // 100 previews 24; Cancel, at step 10, puts 18 back.
            Assert.Contains(size + "24);", steps[9]);
            Assert.Contains(size + "18);", steps[10]);
            // The settings slider shows the size itself, 18 within 12..24. Set to 14, it applies
            // at back (step 13) and on the next page.
            Assert.Contains("Slider #FontSizeSlider 18 (12..24)", steps[11]);
            Assert.Contains(size + "14);", steps[13]);
            Assert.Contains(size + "14);", steps[14]);
        }

        // ---- the page: find, selection, sharing, sound ----
        // The web view runs no script: find in page is followed to the script it is given; the match
        // count, which the script would send back, stays unknown (the arrows wait for it).
        [Fact]
        public void FindInPage_FromASelection_StartsAndEndsTheSearchOnThePage()
        {
            var steps = Run("tap Nouns", "wait", "select Common nouns", "menu Find in page", "back", "tap CloseImageButton");
            // Selecting text opens an action mode whose Find in page item hands the selection to
            // the page script.
            Assert.Contains("action mode: Copy | Share | Search | Find in page", steps[3]);
            Assert.Contains("mkSearchEngine.endSearch(); mkSearchEngine.startSearch('Common nouns');", steps[4]);
            Assert.Contains("FindInPagePanel #FindInPageResultPanel\n    Label #SearchWord \"Common nouns\" (disabled)", steps[4]);
            Assert.Contains("Image #GoToNextImageButton <find_next.png> (disabled)", steps[4]);
            // Closing the panel ends the search and resets the top margin, and the panel leaves
            // the page.
            Assert.Contains("script: mkSearchEngine.endSearch(); document.documentElement.style.marginTop = 0;", steps[6]);
            Assert.DoesNotContain("FindInPagePanel", steps[6]);
        }

        [Fact]
        public void Selection_IsCopiedSharedAndLookedUp()
        {
            var steps = Run("tap Nouns", "wait", "select teacher", "menu Copy", "select Dublin", "menu Share", "select proper nouns", "menu Search", "wait");
            // Copy puts the selection on the clipboard, and Share sends it with the page's
            // address.
            Assert.Contains("clipboard: teacher", steps[4]);
            Assert.Contains("intent: chooser \"Share page\" android.intent.action.SEND type=text/plain {android.intent.extra.TEXT=Dublin: http://www.dictionary.example/Nouns.htm}", steps[6]);
            // Searching with "proper nouns" selected opens Nouns, and its note names the alternate
            // name proper noun.
            Assert.Contains("\"Nouns (Redirected from proper noun) A noun is", steps[9]);
        }

        // The contents share the app; an article shares its own address.
        [Fact]
        public void Share_FromTheMenu_TheAppOrThePage()
        {
            var steps = Run("menu Share", "tap Pronouns", "wait", "menu Share");
            Assert.Contains("intent: chooser \"Share app\" android.intent.action.SEND type=text/plain {android.intent.extra.TEXT=Complete English Grammar Rules for Android:", steps[1]);
            Assert.Contains("intent: chooser \"Share page\" android.intent.action.SEND type=text/plain {android.intent.extra.TEXT=Pronouns: http://www.dictionary.example/Pronouns.htm}", steps[4]);
        }

        [Fact]
        public void Sound_OfAnArticle_IsPlayed()
        {
            var steps = Run("tap Verbs", "wait", "tap Listen");
            // Listen, at step 3, plays the article's sound by its address, with no wait before it
            // shows.
            Assert.Contains("sound: http://img.wordsite.example/pron/en/walked.mp3", steps[3]);
        }
    }
}
