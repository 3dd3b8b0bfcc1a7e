/*
 * Builds the HTML pages a dictionary viewer shows when offline: word articles, not-found and
 * no-internet notices, search result lists and the local home page. HTML templates are read from
 * text resources once, have their fixed placeholders filled, and are cached in static fields; each
 * request then copies a cached template and fills its per-request placeholders such as the word
 * and font size. Word lookups go through App.Database. When a word is missing, spelling
 * suggestions come from character edits and prefix matches, and English inflected forms are
 * reduced by suffix rules. A separate path fetches suggestions over HTTP and parses them as
 * tab-separated lines. Links built with ApplicationActionPrefix carry in-app actions that IsAction
 * and GetAction later recognise in a navigated URL.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using Gardaria.Commons;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Utils;
using Gardaria.MobileBook.Localization;
using Xamarin.Forms;
using System.Net;
using System.Threading;

namespace Gardaria.MobileBook
{
    public static class ContentProvider
    {
        /// <summary>
        /// Marker that separates an in-app action from an ordinary link. It is matched
        /// case-sensitively anywhere in the URL by IsAction, cut after by GetAction, and put into
        /// the switch-online links of the not-found and no-internet pages.
        /// </summary>
        public static string ApplicationActionPrefix = "DictionaryAppAction/";

        /// <summary>
        /// Action name placed after ApplicationActionPrefix in switch-online links, so GetAction on
        /// such a link returns exactly this string.
        /// </summary>
        public static string SwitchOnlineAction = "SwitchOnline";
        public static string TryRestoreConnection = "TryRestoreConnection";

        /// <summary>
        /// Lazily filled template caches. An empty string counts as not loaded, so an empty
        /// resource is read and processed again on every access. Cached values keep their
        /// per-request placeholders (%word%, %font_size%, %content%) so that each caller can
        /// replace them on its own copy.
        /// </summary>
        private static string _offlinePage, _foundWordsListPage, _offlinePageNotFound, _offlinePageNoInternet;
        public static string OfflinePage
        {
            get
            {
                if (string.IsNullOrEmpty(_offlinePage))
                {
                    // The article template keeps %content%, %title% and the ad placeholders;
                    // GetOfflineContentAsync fills them for each word.
                    _offlinePage = Utility.GetTextFileResource("OfflinePage.html");
                    _offlinePage = _offlinePage.Replace("%copyright%", Utility.GetOfflineCopyright());
                	_offlinePage = ApplyStylesForiOS(_offlinePage);
                }
                return _offlinePage;
            }
        }

        public static string FoundWordsListPage
        {
            get
            {
                if (string.IsNullOrEmpty(_foundWordsListPage))
                {
                    _foundWordsListPage = Utility.GetTextFileResource("FoundWordsListPage.html");
                    // %title% is fixed to the search caption here, so GetWordNotFound and
                    // GetSearchResultPage only fill the word, header and list placeholders.
                    _foundWordsListPage = _foundWordsListPage.Replace("%title%", AppResources.Search);
                    _foundWordsListPage = _foundWordsListPage.Replace("%copyright%", Utility.GetOfflineCopyright());
                	_foundWordsListPage = ApplyStylesForiOS(_foundWordsListPage);
                }

                return _foundWordsListPage;
            }
        }

        public static string OfflinePageNotFound
        {
            get
            {
                if (string.IsNullOrEmpty(_offlinePageNotFound))
                {
                    _offlinePageNotFound = Utility.GetTextFileResource("OfflinePageNotFound.html");

                    _offlinePageNotFound = _offlinePageNotFound.Replace("%copyright%", Utility.GetOfflineCopyright());
                    // The not-found message goes into the body with a trailing line break and also
                    // into the page title.
                    _offlinePageNotFound = _offlinePageNotFound.Replace("%word_not_found%", AppResources.WordNotFoundInOfflineDictionary + "<br />");
                    _offlinePageNotFound = _offlinePageNotFound.Replace("%title%", AppResources.WordNotFoundInOfflineDictionary);

                	_offlinePageNotFound = ApplyStylesForiOS(_offlinePageNotFound);
                }
                return _offlinePageNotFound;
            }
        }

        public static string OfflinePageNoInternet
        {
            get
            {
                if (string.IsNullOrEmpty(_offlinePageNoInternet))
                {
                    // Reuses the not-found template. %word_not_found% is emptied so the body shows
                    // no not-found sentence, and the title becomes the no-internet text.
                    _offlinePageNoInternet = Utility.GetTextFileResource("OfflinePageNotFound.html");

                    _offlinePageNoInternet = _offlinePageNoInternet.Replace("%copyright%", Utility.GetOfflineCopyright());
                    _offlinePageNoInternet = _offlinePageNoInternet.Replace("%word_not_found%", string.Empty);
                    _offlinePageNoInternet = _offlinePageNoInternet.Replace("%title%", AppResources.NoInternetAvailable);

                	_offlinePageNoInternet = ApplyStylesForiOS(_offlinePageNoInternet);
                }
                return _offlinePageNoInternet;
            }
        }

        /// <summary>
        /// Runs on every platform, not only iOS. It always adds a top margin rule for #MainTxt. On
        /// iOS the body gets side padding ("padding-left:6px;padding-right:5px;"); elsewhere it
        /// gets "min-width:320px;".
        /// </summary>
        public static string ApplyStylesForiOS( string html)
        {
        	html = html.Replace("%additional_styles%","#MainTxt {margin-top:20px}");
            var styles = Device.OS == TargetPlatform.iOS ? "padding-left:6px;padding-right:5px;" : "min-width:320px;";
            return html.Replace("%body-styles%",styles);
        }

        public static bool IsAction(string url)
        {
            return url.Contains(ApplicationActionPrefix);
        }

        /// <summary>
        /// Returns the text after the first occurrence of the prefix. For example,
        /// ".../DictionaryAppAction/SwitchOnline" gives "SwitchOnline". Call it only when IsAction
        /// is true for the same URL.
        /// </summary>
        public static string GetAction(string url)
        {
            url = url.Substring(url.IndexOf(ApplicationActionPrefix) + ApplicationActionPrefix.Length);
            return url;
        }

        /// <summary>
        /// Loads the stored article for the page, fills the cached article template with it, and
        /// returns the HTML with the word, head word, article number, description and any quiz. A
        /// missing article produces the not-found page, with HeadWord set to the requested word and
        /// Word set to null.
        /// </summary>
        public static async Task<ContentInfo> GetOfflineContentAsync(PageInfo page)
        {
            var tmpContent = await App.Database.GetContentByWordAsync(page);
			var content = new ContentInfo {Word = tmpContent != null ? tmpContent.Word : null};
            string result = "";

            // In acronym mode a found record is always shown, because its HTML is generated from
            // its acronym list; in other modes a record with empty Html is treated as not found.
            if (tmpContent != null && (Utility.IsAcronyms() || !string.IsNullOrEmpty(tmpContent.Html)))
            {
                // Falls back to the requested word when the record has no head word. This value
                // drives the title, redirect notice and ad script.
                var headWord = tmpContent.HeadWord ?? page.Word;
                content.ArticleNumber = tmpContent.ArticleNumber;
                content.Description = GetOfflineContentDesciption(tmpContent);
                result = Utility.IsAcronyms() ? GetAcronymsContentHtml(tmpContent) : tmpContent.Html;

                // Stored HTML may hold quiz settings after a "#$#$#" marker. Only the text before
                // the first marker is shown and only the piece after it is parsed; any later
                // pieces are dropped. For example, "<p>a</p>#$#$#q1" shows "<p>a</p>" and builds
                // the quiz from "q1".
                if(result.Contains("#$#$#")) {
                    var splitHtml = result.Split(new string[]{ "#$#$#" }, StringSplitOptions.None);
                    result = splitHtml[0];
                    if(splitHtml.Length > 1 && !string.IsNullOrWhiteSpace(splitHtml[1])) {
                        //has quiz
                        content.Quiz = QuizData.FromSettingsString(splitHtml[1]);
                        content.Quiz.PageHeadWord = tmpContent.HeadWord;
                    }
                }

                // The article is inserted first. Any of the later placeholder tokens that appear
                // inside the article text are therefore replaced as well.
                result = OfflinePage.Replace("%content%", result);
                result = result.Replace("%title%", headWord);
                result = result.Replace("%font_size%", Utility.Settings.FontSize.ToString());
                // Backslash-escapes single quotes in the word, so o'clock is inserted as o\'clock.
                result = result.Replace("%page_word%", headWord.Replace("'", "\\'"));
                result = result.Replace("%content_lang%", AutoBuild.AppConfig.AvailableLangs[0]);

                result = result.Replace("%OfflineAdsScript%", Utility.GetOfflieAdsScriptTag(headWord));
                result = result.Replace("%top_ad%", Utility.GetOfflieTopAd());
                result = result.Replace("%bottom_ad%", Utility.GetOfflieBottomAd());
                result = result.Replace("%content_rtl%", Utility.GetContentRtl());
				result = result.Replace("%styles_rtl%", Utility.GetStylesRtl());
				result = result.Replace("%styles_acronyms%", Utility.GetAcronymStyles());

                var redirectedText = string.Empty;
                // A notice is added only when the requested word and the head word differ after
                // lowercasing and trimming. "Running" against head word "run" gets the notice;
                // "Run " against "run" does not.
                if (page.Word.ToLower().Trim() != headWord.ToLower().Trim())
                {
                    redirectedText = string.Format("<div>({0})</div>", string.Format(AppResources.RedirectedFrom, WebUtility.HtmlEncode(page.Word)));
                }

                result = result.Replace("%redirected_text%", redirectedText);
                content.HeadWord = tmpContent.HeadWord;
            }
            else
            {
                result = GetWordNotFoundInOfflineDictionary(page);
                content.HeadWord = page.Word;
            }

            content.Html = result;
            return content;
        }

        public static string GetOfflineBookHomepage()
        {
            // Only the font size is filled here. The ad placeholders filled by
            // GetLocalHomepageContent stay untouched.
            var result = LocalHomepage.Replace("%font_size%", Utility.Settings.FontSize.ToString());
            return result;
        }

        static string ReplaceOfflineLinks(string html)
        {
            html = html
                 .Replace("href=\"javascript:", "hreX=\"javascript:")
                 .Replace("href=\"http://",    "hreX=\"http://")
                 .Replace("href=\"ftp://",     "hreX=\"ftp://")
                 .Replace("href=http://",      "hreX=http://")
                 .Replace("href=ftp://",       "hreX=ftp://")
                 .Replace("href=\"/\"",        "hreX=\"/\"")
                 .Replace("href=/>",           "hreX=/>")
                 .Replace("href=/ ",           "hreX=/ ")
                 .Replace("href=\"/",          "hreX=\"mdict.aspx?h=1&word=")
                 .Replace("href=\"",           "hreX=\"mdict.aspx?h=1&word=")
                 .Replace("href='",            "hreX='mdict.aspx?h=1&word=")
                 .Replace("href=/",            "href=mdict.aspx?h=1&word=")

                 .Replace("hreX=",      "href=")
                 .Replace("img.wordsite.example", "img.wordsite.examplX")
                 .Replace(".wordsite.example/",    ".wordsite.example/_/mdict.aspx?h=1&word=")
                 .Replace("img.wordsite.examplX", "img.wordsite.example");
            return html;
        }

        /// <summary>
        /// The word is HTML-encoded before insertion. The retry placeholder gets a switch-online
        /// link only when the user setting keeps the app offline; otherwise it is emptied.
        /// </summary>
        public static string GetWordNotFoundInOfflineDictionary(PageInfo page)
        {
            //"Word not found in the local dictionary"
            var notFoundText = OfflinePageNotFound.Replace("%word%", WebUtility.HtmlEncode(page.Word));

            notFoundText = notFoundText.Replace("%font_size%", Utility.Settings.FontSize.ToString());

            var isStayOffline = Utility.Settings.StayOffline;
            var actionToOnlineCaption = string.Empty;
            if (isStayOffline)
            {
                // The link is the current base URL plus the action prefix and SwitchOnline, which
                // IsAction and GetAction later recognise when it is tapped.
                actionToOnlineCaption = string.Format("<a href=\"{0}\">{1}</a>",
                                                      Gardaria.Core.Environment.Current.BaseUrl + ApplicationActionPrefix + SwitchOnlineAction,
                                                      AppResources.SwitchOnlineHtmlCaption);
            }

            notFoundText = notFoundText.Replace("%action_to_retry%", actionToOnlineCaption);
            return notFoundText;
        }

        /// <summary>
        /// Unlike the not-found page, this one always offers the switch-online link, captioned with
        /// the no-internet text.
        /// </summary>
        public static string GeNoInternetAvailable(PageInfo page)
        {
            var notFoundText = OfflinePageNoInternet.Replace("%word%", WebUtility.HtmlEncode(page.Word));

            notFoundText = notFoundText.Replace("%font_size%", Utility.Settings.FontSize.ToString());

            var actionToOnlineCaption = string.Format("<a href=\"{0}\">{1}</a>",
                                                      Gardaria.Core.Environment.Current.BaseUrl + ApplicationActionPrefix + SwitchOnlineAction,
                                                      AppResources.NoInternetAvailable);

            notFoundText = notFoundText.Replace("%action_to_retry%", actionToOnlineCaption);
            return notFoundText;
        }

        /// <summary>
        /// Fills the search template with a "not found" header and a list of suggested words from
        /// GetDidYouMeanList. When there are no suggestions, both the list and the "did you mean"
        /// caption are blanked.
        /// </summary>
        public static async Task<string> GetWordNotFound(PageInfo page)
        {
            var html = FoundWordsListPage.Replace("%word%", WebUtility.HtmlEncode(page.Word));
            html = html.Replace("%result_header%", AppResources.WordNotFound);
            html = html.Replace("%font_size%", Utility.Settings.FontSize.ToString());

            var wordsChecked = await GetDidYouMeanList(page);
            var strBuilder = new StringBuilder(512);
            foreach (string item in wordsChecked) {
                strBuilder.Append(Utility.GetWordUrl(item));
            }
            string wordsListMarkup = strBuilder.ToString();

            if(!string.IsNullOrWhiteSpace(wordsListMarkup)) {
                var wordsListUl = string.Format("<ul class=\"suggestions\" style=\"min-width:3.3rem\">{0}</ul>", wordsListMarkup);
                html = html.Replace("%word_list%", wordsListUl);
                html = html.Replace("%did_you_mean%", AppResources.DidYouMean);
            } else { //no similar suggestions
                html = html.Replace("%word_list%", "");
                html = html.Replace("%did_you_mean%", "");
            }

            return html;
        }

        /// <summary>
        /// Collects spelling suggestions that exist in the database. The input is normalised by
        /// removing diacritics and lowercasing, and the set ignores case, so entries that differ
        /// only in case appear once. An empty word yields an empty set.
        /// </summary>
        public static async Task<HashSet<string>> GetDidYouMeanList(PageInfo page){
            var word = Utility.RemoveDiacritics(page.Word).ToLower(); //always use lower case
            var wordsChecked = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            //check wrong order of characters
            for (int i = 0; i < word.Length; i++){
                // Tries every single-character deletion and every swap of neighbouring characters,
                // so a word of n characters costs 2n−1 database lookups. For "hlelo", the swap at
                // i=1 gives "hello". A returned index of -1 means the word is absent.
                var didYouMeanWord = word.Substring(0, i) + word.Substring(i + 1); //skip a character
                int result = await App.Database.GetWordIndexAsync(didYouMeanWord);
                if (result != -1){
                    wordsChecked.Add(didYouMeanWord);
                }
                if(i < word.Length - 1) {
                    var wordMutation = word.Substring(0, i) + word[i + 1] + word[i] + word.Substring(i + 2); //swap characters
                    result = await App.Database.GetWordIndexAsync(wordMutation);
                    if (result != -1){
                        wordsChecked.Add(wordMutation);
                    }
                }
            }

            // Prefix search runs for words longer than four characters, except when the app
            // language is "ar". It drops three trailing characters from words longer than six and
            // two otherwise; "recieve" (7) queries with "reci", and "helol" (5) with "hel".
            if(word.Length > 4 && GardariaLocalizer.GetAppLanguage() != "ar") {
                //likely spelling mistake at the end
                var similarWords = await App.Database.GetDidYouMeanAsync(word.Substring(0, word.Length - (word.Length > 6 ? 3 : 2)));
                int count = 0;
                foreach (GlobalIndex suggestion in similarWords) {
                    // A prefix match is kept only if its length is within one of the input's, and
                    // at most the first six such matches are added.
                    if(Math.Abs(suggestion.Word.Length - word.Length) <= 1) {
                        if(count++ < 6) {
                            wordsChecked.Add(suggestion.Word);
                        }
                    }
                }
            }

            return wordsChecked;
        }

        /// <summary>
        /// Renders the advanced-search result list. The header format for the search mode receives
        /// the encoded word in italics; a mode outside the four cases leaves the header empty. An
        /// empty list yields an empty ul element, which GetAdvancedSearchResultAsync avoids by
        /// routing empty results to GetWordNotFound.
        /// </summary>
        public static string GetSearchResultPage(PageInfo page, List<GlobalIndex> words)
        {
            var html = FoundWordsListPage.Replace("%word%", WebUtility.HtmlEncode(page.Word));
            html = html.Replace("%did_you_mean%", "");
            html = html.Replace("%font_size%", Utility.Settings.FontSize.ToString());
            var searchModeText = "";
            switch (page.SearchMode)
            {
                case SearchMode.StartWith:
                    searchModeText = AppResources.WordsStartingWith;
                    break;
                case SearchMode.EndWith:
                    searchModeText = AppResources.WordsEndingWith;
                    break;
                case SearchMode.Contain:
                    searchModeText = AppResources.WordsContaining;
                    break;
                case SearchMode.Wildcard:
                    searchModeText = AppResources.WildcardSearchResult;
                    break;
            }
            html = html.Replace("%result_header%", string.Format(searchModeText, "<i>" + WebUtility.HtmlEncode(page.Word) + "</i>"));

            var sb = new StringBuilder(512);
            foreach (var word in words)
            {
                sb.Append(Utility.GetWordUrl(word));
            }

            var wordsListUl = string.Format("<ul class=\"suggestions\" style=\"min-width:3.3rem\">{0}</ul>", sb.ToString());

            html = html.Replace("%word_list%", wordsListUl);

            return html;
        }

        public static async Task<string> GetAdvancedSearchResultAsync(PageInfo page)
        {
            var words = await App.Database.GetWordsAsync(page);
            if (words.Count == 0)
            {
                return await GetWordNotFound(page);
            }
            return GetSearchResultPage(page, words);
        }

        public static async Task<GlobalIndex> GetWordIndexAsync(PageInfo page)
        {
            return await App.Database.GetGlobalIndexAsync(page.Word);
        }

        /// <summary>
        /// Normalises the word (lowercased, trimmed, diacritics removed) and tries an exact lookup
        /// first. Only when that fails does it fall back to the suffix rules in GetMorphIndexAsync.
        /// </summary>
        public static async Task<GlobalIndex> GetSimilarWordIndexAsync(PageInfo page)
        {
            var word = Utility.RemoveDiacritics(page.Word.ToLower().Trim());
            var similarGlobal = await App.Database.GetGlobalIndexAsync(word);
            if (similarGlobal != null)
            {
                return similarGlobal;
            }
            return await GetMorphIndexAsync(word);
        }

        private static string GetTestWordForm(string word, int removal)
        {
            return GetTestWordForm(word, removal, string.Empty);
        }

        /// <summary>
        /// Cuts removal characters off the end and appends additional; for example ("making", 3,
        /// "e") gives "make". The removal count must not exceed the word length.
        /// </summary>
        private static string GetTestWordForm(string word, int removal, string additional)
        {
            return word.Substring(0, word.Length - removal) + additional;
        }

        /// <summary>
        /// Tries to find a base form by stripping English suffixes. The rule blocks run in a fixed
        /// order, and one word can pass through several of them; "flies" tries "fly", then "flie"
        /// and "fli", then "flie" again under the plain "s" rule. The first form found in the
        /// database is returned; null means no rule matched.
        /// </summary>
        public static async Task<GlobalIndex> GetMorphIndexAsync(string word)
        {
            GlobalIndex result;
            string testWordForm;

            if (Utility.IsSuffix(word, "ies") || Utility.IsSuffix(word, "ier"))
            {
                testWordForm = GetTestWordForm(word, 3, "y");
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
            }
            if (Utility.IsSuffix(word, "es"))
            {
                testWordForm = GetTestWordForm(word, 1);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
                testWordForm = GetTestWordForm(word, 2);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
            }
            if (Utility.IsSuffix(word, "s"))
            {
                testWordForm = GetTestWordForm(word, 1);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
            }
            if (Utility.IsSuffix(word, "ing"))
            {
                testWordForm = GetTestWordForm(word, 3, "e");
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
                testWordForm = GetTestWordForm(word, 3);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
            }
            if (Utility.IsSuffix(word, "ed") && word.Length > 3)
            {
                testWordForm = GetTestWordForm(word, 2, "e");
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
                testWordForm = GetTestWordForm(word, 2);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
                // Handles doubled consonants: for "stopped" the fourth and third characters from
                // the end are both 'p', so "stop" is tried after "stoppe" and "stopp" fail.
                if (word.Length > 5 && word[word.Length - 4] == word[word.Length - 3])
                {
                    testWordForm = GetTestWordForm(word, 3);
                    result = await App.Database.GetGlobalIndexAsync(testWordForm);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            if (Utility.IsSuffix(word, "men"))
            {
                // Maps plural "men" to singular "man"; for example, "firemen" becomes "fireman".
                testWordForm = GetTestWordForm(word, 2, "an");
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
            }
            // The length guard keeps short words ending in "est" out. "largest" tries "larg", then
            // "large".
            if (Utility.IsSuffix(word, "est") && word.Length > 4)
            {
                testWordForm = GetTestWordForm(word, 3);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
                testWordForm = GetTestWordForm(word, 2);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
            }
            // Tries "taller" → "tall", then the word minus one character, then the stem plus "e".
            if (Utility.IsSuffix(word, "er"))
            {
                testWordForm = GetTestWordForm(word, 2);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
                testWordForm = GetTestWordForm(word, 1);
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
                testWordForm = GetTestWordForm(word, 2, "e");
                result = await App.Database.GetGlobalIndexAsync(testWordForm);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        public static async Task<GlobalIndex> GetGlobalIndexByArticleIdAsync(int index)
        {
            return await App.Database.GetGlobalIndexByArticleIdAsync(index);
        }

        public static async Task<string> GetCheckedLinksResultAsync(string linksString, CancellationToken ct)
        {
            return await App.Database.GetCheckedLinksResultAsync(linksString, ct);
        }

        public static string LocalHomepage {
            get {
                if (string.IsNullOrEmpty(_localHomepage)) {
                    _localHomepage = Utility.GetTextFileResource("LocalHomepage.html");
                    _localHomepage = _localHomepage.Replace("%OpenSearchCode%", Utility.GetOpenSrearchCode());
                    _localHomepage = _localHomepage.Replace("%copyright%", Utility.GetOfflineCopyright());
                    _localHomepage = _localHomepage.Replace("%app_version%", Utility.GetAppVersionHtml());
                }
                return _localHomepage;
            }
        }
        private static string _localHomepage;

        /// <summary>
        /// Fills the ad script (with an empty word) and the bottom ad. It does not fill
        /// %font_size%, which GetOfflineBookHomepage handles.
        /// </summary>
        public static string GetLocalHomepageContent()
        {
            return LocalHomepage.Replace("%OfflineAdsScript%", Utility.GetOfflieAdsScriptTag(""))
                .Replace("%bottom_ad%", Utility.GetOfflieBottomAd());
        }

        public static string GetOfflineContentDesciption(ContentInfo content)
        {
            // The short description is built only on iOS and only in acronym mode; it joins up to
            // five numbered acronym words, or gives the single word when only one exists.
            if (Device.OS != TargetPlatform.iOS) {
                return "";
            }

            var quickLook = "";
            if(Utility.IsAcronyms()) {
                // With three acronyms A, B and C the result is "1. A. 2. B. 3. C. ". An empty list
                // skips the loop and returns "".
                if(content.Acronyms.Count == 1) {
                    quickLook = content.Acronyms[0].Word;
                } else {
                    for(int i = 0, n = Math.Min(content.Acronyms.Count, 5); i < n; i++) {
                        quickLook += (i+1) + ". " + content.Acronyms[i].Word + ". ";
                    }
                }
            }
            return quickLook;
        }
        
        /// <summary>
        /// Builds one table row per acronym: the category goes into data-cat, the abbreviation into
        /// the first cell, and the word plus an optional illustration span into the second. The
        /// span is added only when the description is non-empty, and an empty list leaves only the
        /// header row.
        /// </summary>
        public static string GetAcronymsContentHtml(ContentInfo content){
            var html = "<table id='AcrFinder' style='border-spacing:0'><thead><tr><th>Acronym</th><th>Definition</th></tr></thead><tbody>";

            foreach(var acr in content.Acronyms){
                var illustration = (!string.IsNullOrEmpty(acr.Description)) ?
					string.Format("<span class='illustration'>{0}</span>", acr.Description) : "";
					html += string.Format("<tr data-cat='{0}'><td class='acr'>{1}</td><td>{2} {3}</td></tr>", acr.Category, acr.Abbreviation, acr.Word, illustration);
			}

			html += "</tbody></table>";

			return string.Format("<section data-src='acr'>{0}</section>", html);
		}

        /// <summary>
        /// Fetches suggestions for the search text from a web URL template, with the text
        /// URL-encoded. The call has a five-second timeout and sends a custom agent header in place
        /// of the default user agent. Cancellation is checked before the request, after the
        /// response and after reading the body, returning null at each point. Any exception,
        /// including a timeout or a cancellation raised by the client, is logged and also turns
        /// into null.
        /// </summary>
        public static async Task<List<GlobalIndex>> GetWebSuggestionsAsync(string search, CancellationToken ct){
            var webSearchUrl = string.Format(Utility.GetWebSuggestionsUrlTemplate(), WebUtility.UrlEncode(search));
            try{
                using (var httpClient = new HttpClient(new ModernHttpClient.NativeMessageHandler())) {
                    httpClient.DefaultRequestHeaders.UserAgent.Clear();
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Gardaria-UA", Gardaria.Core.Environment.Current.UserAgent);
                    httpClient.Timeout = TimeSpan.FromSeconds(5);

                    if(ct.IsCancellationRequested) {
                        return null;
                    }

                    using (var response = await httpClient.GetAsync(webSearchUrl, ct)) {

                        if(ct.IsCancellationRequested) { //no need to keep cpu busy
                            return null;
                        }

                        var bytes = await response.Content.ReadAsByteArrayAsync();

                        if(ct.IsCancellationRequested) {
                            return null;
                        }

                        // The body is decoded as UTF-8 whatever the response declares.
                        return ParseSuggestionsList (Encoding.UTF8.GetString(bytes, 0, bytes.Length));
                    }
                }
            } catch(Exception exc) {
                Commons.Log.Logger.Error(exc,"Error getting suggestions");
                return null;
            }
        }

        /// <summary>
        /// Each CRLF-separated line becomes one entry whose word is the text before its first tab
        /// and whose Id is 0. For example, "cat\t12\r\ncatalog\t4" gives "cat" and "catalog". Lines
        /// separated only by LF stay joined as one entry, and blank input returns null.
        /// </summary>
        private static List<GlobalIndex> ParseSuggestionsList(string rawSuggestions){
            if(string.IsNullOrWhiteSpace(rawSuggestions)){
                return null;
            }
            var suggestions = rawSuggestions.Split(new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries);
            if(suggestions.Length < 1){
                return null;
            }
            var results = new List<GlobalIndex>();
            foreach(var item in suggestions){
                var split = item.Split('\t');
                results.Add(new GlobalIndex { Id = 0, Word = split[0] });
            }
            return results;
        }

        public static async Task<GlobalIndex> GetGlobalForHomepageAsync(){
            var index = await App.Database.GetGlobalIndexByIndexAsync(1);
            return index;
        }
    }
}
