/*
 * Builds the HTML pages the dictionary app shows and answers its word lookups. Page templates are
 * loaded once from text resources, filled with localized text and platform styles, and cached in
 * static fields. Per-request methods then copy a cached template and substitute word-specific
 * placeholders. Dictionary lookups go through App.Database: first an exact index lookup, then one
 * without diacritics, then suffix-stripping guesses. A miss produces a not-found page with
 * suggestions built from single-character deletions, adjacent swaps and prefix matches. Web
 * suggestions are fetched over HTTP under a cancellation token, and action URLs carry
 * ApplicationActionPrefix so IsAction and GetAction can pick out in-app commands.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Gardaria.MobiDic.AutoBuild;
using Gardaria.MobiDic.DataModels;
using Gardaria.MobiDic.Localization;
using Gardaria.MobiDic.Utils;
using Gardaria.MobiDic.Common;
using ModernHttpClient;
using Environment = Gardaria.Core.Environment;
using Device = Xamarin.Forms.Device;
using TargetPlatform = Xamarin.Forms.TargetPlatform;

#pragma warning restore 1998
namespace Gardaria.MobiDic
{
    /// <summary>
    /// The only state is the lazily built template fields below. They are filled on first read and
    /// never cleared, so each template keeps the language and platform values current at that first
    /// read.
    /// </summary>
    public static class ContentProvider
    {
        /// <summary>
        /// IsAction looks for this marker anywhere in a URL, and GetAction returns everything after
        /// its first occurrence. For example, a URL ending in DictionaryAppAction/SwitchOnline
        /// yields SwitchOnline.
        /// </summary>
        public static string ApplicationActionPrefix = "DictionaryAppAction/";
        /// <summary>
        /// Action name appended after the prefix in the retry links built by
        /// GetWordNotFoundInOfflineDictionary and GeNoInternetAvailable.
        /// </summary>
        public static string SwitchOnlineAction = "SwitchOnline";
        public static string TryRestoreConnection = "TryRestoreConnection";

        private static string _offlinePage;
        public static string OfflinePage
        {
            get
            {
                if (string.IsNullOrEmpty(_offlinePage))
                {
                    _offlinePage = Utility.GetTextFileResource("OfflinePage.html");
                    _offlinePage = _offlinePage.Replace("%copyright%", Utility.GetOfflineCopyright());
                    _offlinePage = ApplyStylesForiOS(_offlinePage);
                }
                return _offlinePage;
            }
        }

        private static string _foundWordsListPage;
        /// <summary>
        /// Shared template for both the suggestion page and the search result page. %word%,
        /// %result_header%, %word_list% and %did_you_mean% stay in it for those callers to replace.
        /// </summary>
        public static string FoundWordsListPage
        {
            get
            {
                if (string.IsNullOrEmpty(_foundWordsListPage))
                {
                    _foundWordsListPage = Utility.GetTextFileResource("FoundWordsListPage.html");
                    _foundWordsListPage = _foundWordsListPage.Replace("%title%", AppResources.Search);
                    _foundWordsListPage = _foundWordsListPage.Replace("%copyright%", Utility.GetOfflineCopyright());
                    _foundWordsListPage = ApplyStylesForiOS(_foundWordsListPage);
                }
                return _foundWordsListPage;
            }
        }

        private static string _offlinePageNotFound;
        /// <summary>
        /// Template for a word missing from the offline dictionary. %word% and %action_to_retry%
        /// are left for GetWordNotFoundInOfflineDictionary to replace.
        /// </summary>
        public static string OfflinePageNotFound
        {
            get
            {
                if (string.IsNullOrEmpty(_offlinePageNotFound))
                {
                    _offlinePageNotFound = Utility.GetTextFileResource("OfflinePageNotFound.html");
                    _offlinePageNotFound = _offlinePageNotFound.Replace("%copyright%", Utility.GetOfflineCopyright());
                    // %word_not_found% receives the message followed by a line break, while
                    // %title% below receives the bare message.
                    _offlinePageNotFound = _offlinePageNotFound.Replace("%word_not_found%", AppResources.WordNotFoundInOfflineDictionary + "<br />");
                    _offlinePageNotFound = _offlinePageNotFound.Replace("%title%", AppResources.WordNotFoundInOfflineDictionary);

                    _offlinePageNotFound = ApplyStylesForiOS(_offlinePageNotFound);
                }
                return _offlinePageNotFound;
            }
        }

        private static string _offlinePageNoInternet;
        public static string OfflinePageNoInternet
        {
            get
            {
                if (string.IsNullOrEmpty(_offlinePageNoInternet))
                {
                    // Reuses the not-found resource but blanks the %word_not_found% line and
                    // titles the page with the no-internet message. The two pages differ only in
                    // those substitutions, and each has its own cache field.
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
        /// Fills the two style placeholders and is applied to each entry template before it is
        /// cached; a template without these placeholders passes through unchanged. iOS gets side
        /// padding and other platforms get a 320px minimum body width, while every platform gets
        /// the 20px top margin on MainTxt.
        /// </summary>
        public static string ApplyStylesForiOS(string html)
        {
            html = html.Replace("%additional_styles%", "#MainTxt {margin-top:20px}");
            string bodyStyles = Device.OS == TargetPlatform.iOS ? "padding-left:6px;padding-right:5px;" : "min-width:320px;";
            return html.Replace("%body-styles%", bodyStyles);
        }

        /// <summary>
        /// Matches the marker anywhere in the URL, not only at its start.
        /// </summary>
        public static bool IsAction(string url)
        {
            return url.Contains(ApplicationActionPrefix);
        }

        public static string GetAction(string url)
        {
            // Keeps everything after the first occurrence of the prefix, so any later path or
            // query text stays attached. Call IsAction first: without the prefix, IndexOf returns
            // -1 and the start index becomes 19 (the 20-character prefix length minus one), which
            // throws for shorter URLs and otherwise returns an unrelated tail.
            return url.Substring(url.IndexOf(ApplicationActionPrefix) + ApplicationActionPrefix.Length);
        }

        /// <summary>
        /// Looks the entry up in the local database and wraps it in the offline template. An entry
        /// counts as found when it exists and either the app is in acronyms mode, where the body is
        /// built from the Acronyms list, or the entry has stored HTML. Otherwise the not-found page
        /// is returned with HeadWord set to the query. Word is always the query as passed in.
        /// </summary>
        public static async Task<ContentInfo> GetOfflineContentAsync(PageInfo page)
        {
            ContentInfo content = await App.Database.GetContentByWordAsync(page);
            ContentInfo result = new ContentInfo {Word = page.Word};
            string html = "";
            if (content != null && (Utility.IsAcronyms() || !string.IsNullOrEmpty(content.Html)))
            {
                // Falls back to the requested word when the stored entry has no headword. This
                // value drives the title, the widget word, the ad script and the redirect test,
                // while result.HeadWord later gets the raw, possibly null, value.
                var contentHeadWord = content.HeadWord ?? page.Word;
                result.Description = GetOfflineContentDesciption(content);
                html = Utility.IsAcronyms() ? GetAcronymsContentHtml(content) : content.Html;
                // The body is inserted before the other substitutions, so any of the following
                // placeholder names that appear inside the stored HTML are replaced as well.
                html = OfflinePage.Replace("%content%", html);
                html = html.Replace("%title%", WebUtility.HtmlEncode(contentHeadWord));
                // Single quotes are backslash-escaped, the form needed inside a single-quoted
                // script string.
                html = html.Replace("%page_word%", contentHeadWord.Replace("'", "\\'"));//for widget search
                // The content language is the first configured language, so AvailableLangs must
                // hold at least one entry.
                html = html.Replace("%content_lang%", AppConfig.AvailableLangs[0]);

                html = html.Replace("%OfflineAdsScript%", Utility.GetOfflieAdsScriptTag(contentHeadWord));
                html = html.Replace("%top_ad%", Utility.GetOfflieTopAd());
                html = html.Replace("%bottom_ad%", Utility.GetOfflieBottomAd());
                html = html.Replace("%content_rtl%", Utility.GetContentRtl());
                html = html.Replace("%styles_rtl%", Utility.GetStylesRtl());
                html = html.Replace("%styles_acronyms%", Utility.GetAcronymStyles());

                string contentInfo = "";
                // A redirect note is added when the typed word and the headword differ after
                // lower-casing and trimming. For example, 'Running ' with headword 'run' adds the
                // note, while 'Run ' does not.
                if (page.Word.ToLower().Trim() != contentHeadWord.ToLower().Trim())
                {
                    contentInfo = string.Format("<div>({0})</div>", string.Format( AppResources.RedirectedFrom, WebUtility.HtmlEncode(page.Word)));
                }
                html = html.Replace("%redirected_text%", contentInfo);

                result.HeadWord = content.HeadWord;
            }
            else
            {
                html = GetWordNotFoundInOfflineDictionary(page);
                result.HeadWord = page.Word;
            }
            result.Html = html;
            return result;
        }

        private static string ReplaceOfflineLinks(string html)
        {
            html = html.Replace("href=\"javascript:", "hreX=\"javascript:")
                .Replace("href=\"http://", "hreX=\"http://")
                .Replace("href=\"ftp://", "hreX=\"ftp://")
                .Replace("href=http://", "hreX=http://")
                .Replace("href=ftp://", "hreX=ftp://")
                .Replace("href=\"/\"", "hreX=\"/\"")
                .Replace("href=/>", "hreX=/>")
                .Replace("href=/ ", "hreX=/ ")
                .Replace("href=\"/", "hreX=\"mdict.aspx?h=1&word=")
                .Replace("href=\"", "hreX=\"mdict.aspx?h=1&word=")
                .Replace("href='", "hreX='mdict.aspx?h=1&word=")
                .Replace("href=/", "href=mdict.aspx?h=1&word=")
                .Replace("hreX=", "href=")
                .Replace("img.lexicon.example", "img.lexicon.examplX")//save images links
                .Replace(".lexicon.example/", ".lexicon.example/_/mdict.aspx?h=1&word=")
                .Replace("img.lexicon.examplX", "img.lexicon.example");//restore images links

            return html;
        }

        /// <summary>
        /// Adds a switch-online link only when the user has chosen to stay offline; otherwise
        /// %action_to_retry% is blanked. The link is BaseUrl plus the action prefix plus
        /// SwitchOnline, so IsAction accepts that URL and GetAction returns SwitchOnline.
        /// </summary>
        public static string GetWordNotFoundInOfflineDictionary(PageInfo page)
        {
            string offlinePage = OfflinePageNotFound.Replace("%word%", WebUtility.HtmlEncode(page.Word));

            bool stayOffline = Environment.Current.ApplicationSettings.StayOffline;
            string actionLink = string.Empty;
            if (stayOffline)
            {
                actionLink = string.Format("<a href=\"{0}\">{1}</a>", Environment.Current.BaseUrl + ApplicationActionPrefix + SwitchOnlineAction, AppResources.SwitchOnlineHtmlCaption);
            }
            offlinePage = offlinePage.Replace("%action_to_retry%", actionLink);

            return offlinePage;
        }

        /// <summary>
        /// Unlike the not-found page, the retry link is always added, and its caption is the
        /// no-internet message itself.
        /// </summary>
        public static string GeNoInternetAvailable(PageInfo page)
        {
            string offlinePage = OfflinePageNoInternet.Replace("%word%", WebUtility.HtmlEncode(page.Word));

            string actionLink = string.Format("<a href=\"{0}\">{1}</a>", Environment.Current.BaseUrl + ApplicationActionPrefix + SwitchOnlineAction, AppResources.NoInternetAvailable);
            offlinePage = offlinePage.Replace("%action_to_retry%", actionLink);
            return offlinePage;
        }

        /// <summary>
        /// Fills the word-list template with a not-found header and did-you-mean links, each
        /// produced by Utility.GetWordUrl and concatenated. When no suggestion produces markup,
        /// both the list and its heading are blanked, so the page shows only the header.
        /// </summary>
        public static async Task<string> GetWordNotFound(PageInfo page) {
            string html = FoundWordsListPage.Replace("%word%", WebUtility.HtmlEncode(page.Word));
            html = html.Replace("%result_header%", AppResources.WordNotFound);

            HashSet<string> didYouMeanList = await GetDidYouMeanList(page);

            var s = new StringBuilder(512);
            foreach (string suggestion in didYouMeanList)
            {
                s.Append(Utility.GetWordUrl(suggestion));
            }
            string didYouMean = s.ToString();

            // Tests the generated markup rather than the set size, so suggestions that render only
            // whitespace count as none.
            if (!string.IsNullOrWhiteSpace(didYouMean))
            {
                string suggestList = string.Format("<ul class=\"suggestions\" style=\"min-width:3.3rem\">{0}</ul>", didYouMean);
                html = html.Replace("%word_list%", suggestList);
                html = html.Replace("%did_you_mean%", AppResources.DidYouMean);
            }
            else
            {
                html = html.Replace("%word_list%", "").Replace("%did_you_mean%", "");
            }

            return html;
        }

        /// <summary>
        /// Collects candidates in three passes against the database. The first pass adds stored
        /// words equal to the query once diacritics are removed. The second adds every
        /// single-character deletion and adjacent swap that exists in the index. The third, for
        /// words longer than four characters and not in Arabic app language, adds up to six prefix
        /// matches whose length is within one of the query.
        /// </summary>
        public static async Task<HashSet<string>> GetDidYouMeanList(PageInfo page)
        {
            // Edit candidates are derived from this lower-case form without diacritics, so they
            // are added in that form. Words from the equality and prefix queries keep the spelling
            // the database returns.
            string simplifiedWord = page.Word.RemoveDiacritics().ToLower();
            //HashSet preserves it's order which is important to show results the way they were found
            //also this data cannot contains dublicates hence HashSet usage.
            //case sensitivity doesn't matter in calculation
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            List<GlobalIndex> equalGlobalList = await App.Database.GetWordsEqualsWithoutDiactriticsAsync(simplifiedWord);
            foreach (GlobalIndex equalWord in equalGlobalList)
            {
                result.Add(equalWord.Word);
            }

            // For 'cta' (length 3), this loop tries the deletions 'ta', 'ca' and 'ct' and the
            // swaps 'tca' and 'cat'. A word of n characters costs up to 2n-1 index lookups, each
            // awaited in turn.
            for (int i = 0; i < simplifiedWord.Length; i++)
            {
                //add word without symbol in in i -th position
                string testWord = simplifiedWord.Substring(0, i) + simplifiedWord.Substring(i + 1);
                int wordIndex = await App.Database.GetWordIndexAsync(testWord);
                if (wordIndex != -1)
                {
                    result.Add((testWord));
                }

                // The last character has no following neighbour, so no swap is tried for it.
                if (i < simplifiedWord.Length - 1)
                {
                    //exchange symbols in i & i+1 position
                    testWord = simplifiedWord.Substring(0, i) + 
                        simplifiedWord[i + 1] + 
                        simplifiedWord[i] + 
                        simplifiedWord.Substring(i + 2);
                    wordIndex = await App.Database.GetWordIndexAsync(testWord);
                    if (wordIndex != -1)
                    {
                        result.Add(testWord);
                    }
                }
            }

            // The prefix drops 3 trailing characters from words longer than six and 2 from shorter
            // ones. For example, 'elephent' (8) queries 'eleph' and 'houze' (5) queries 'hou'.
            if (simplifiedWord.Length > 4 && GardariaLocalizer.GetAppLanguage() != "ar")
            {
                int substrNumber = simplifiedWord.Length > 6 ? 3 : 2;
                List<GlobalIndex> globalListFound = await App.Database.GetDidYouMeanAsync(simplifiedWord.Substring(0, simplifiedWord.Length - substrNumber));
                int count = 0;
                foreach (GlobalIndex globalIndex in globalListFound)
                {
                    if (Math.Abs(globalIndex.Word.Length - simplifiedWord.Length) <= 1)
                    {
                        // count advances only for length-matching words, so the first six of them
                        // are added and later ones are scanned but ignored.
                        if (count++ < 6)
                        {
                            result.Add(globalIndex.Word);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Renders the result list for the advanced search modes. The header is a localized format
        /// string whose {0} receives the italicised, HTML-encoded query; any mode not listed leaves
        /// the header empty. The list wrapper is emitted even when words is empty.
        /// </summary>
        public static string GetSearchResultPage(PageInfo page, List<GlobalIndex> words)
        {
            string html = FoundWordsListPage.Replace("%word%", WebUtility.HtmlEncode(page.Word));
            // This page never shows the did-you-mean heading.
            html = html.Replace("%did_you_mean%", "");

            string resultHeader = "";
            
            switch (page.SearchMode)
            {
                case SearchMode.StartWith:
                    resultHeader = AppResources.WordsStartingWith;
                    break;

                case SearchMode.EndWith:
                    resultHeader = AppResources.WordsEndingWith;
                    break;

                case SearchMode.Contain:
                    resultHeader = AppResources.WordsContaining;
                    break;

                case SearchMode.Wildcard:
                    resultHeader = AppResources.WildcardSearchResult;
                    break;
            }

            html = html.Replace("%result_header%", string.Format(resultHeader, "<i>" + WebUtility.HtmlEncode(page.Word) + "</i>"));

            var s = new StringBuilder(512);
            foreach (GlobalIndex suggestion in words)
            {
                s.Append(Utility.GetWordUrl(suggestion));
            }

            string foundWords = string.Format("<ul class=\"suggestions\" style=\"min-width:3.3rem\">{0}</ul>", s);
            html = html.Replace("%word_list%", foundWords);
            return html;
        }

        public static async Task<string> GetAdvancedSearchResultAsync(PageInfo page)
        {
            List<GlobalIndex> words = await App.Database.GetWordsAsync(page);
            // Falls back to the suggestion page when the database returns no words, so from this
            // path GetSearchResultPage only sees a non-empty list.
            if (words.Count == 0)
                return await GetWordNotFound(page);
            return GetSearchResultPage(page, words);
        }

        public static async Task<int> GetWordIndexAsync(PageInfo page)
        {
            // Exact lookup of the word as passed in. -1 means not indexed, the same sentinel every
            // lookup in this class tests for.
            var mark = await App.Database.GetWordIndexAsync(page.Word);
            return mark;
        }

        /// <summary>
        /// Tries progressively looser matches: the lower-cased, trimmed word; then that word with
        /// diacritics removed, looked up with the flag set; then suffix stripping. The first two
        /// return the lower-cased word with its diacritics, not the stripped form. The last returns
        /// the derived base form, or null when nothing matches.
        /// </summary>
        public static async Task<GlobalIndex> GetSimilarWordIndexAsync(PageInfo page)
        {
            const bool noDiacritics = true;
            string similarWord = page.Word.ToLower().Trim();

            int index = await App.Database.GetWordIndexAsync(similarWord);
            if (index != -1)
            {
                return new GlobalIndex{Id = index, Word = similarWord};
            }

            index = await App.Database.GetWordIndexAsync(similarWord.RemoveDiacritics(), noDiacritics);
            if (index != -1)
            {
                return new GlobalIndex{Id = index, Word = similarWord};
            }
            return await GetMorphIndexAsync(similarWord.RemoveDiacritics());
        }

        private static string GetTestWordForm(string word, int removal)
        {
            return GetTestWordForm(word, removal, string.Empty);
        }

        /// <summary>
        /// Drops removal characters from the end and appends additional, so ('ladies', 3, 'y')
        /// gives 'lady'.
        /// </summary>
        private static string GetTestWordForm(string word, int removal, string additional)
        {
            return word.Substring(0, word.Length - removal) + additional;
        }

        /// <summary>
        /// Guesses a base form by stripping common English endings and returns the first candidate
        /// found in the index, or null. The checks run in a fixed order (plurals, then verb
        /// endings, then special cases), and several can apply to one word, so the order decides
        /// which form wins. For 'ties', the 'ies' rule tries 'ty' before the 'es' rule tries 'tie'.
        /// </summary>
        public static async Task<GlobalIndex> GetMorphIndexAsync(string word)
        {
            string testWord;
            int index;

            #region Handle plurals
            // 'ier' comparatives are handled here too, so 'happier' becomes 'happy' before the
            // later 'er' rule is reached.
            if (word.IsSuffix("ies") || word.IsSuffix("ier"))
            {
                testWord = GetTestWordForm(word, 3, "y");
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
            }

            // Removing one character is tried before removing two, so 'horses' resolves to
            // 'horse', and 'boxes' reaches 'box' only when 'boxe' is absent.
            if (word.IsSuffix("es"))
            {
                testWord = GetTestWordForm(word, 1);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
                testWord = GetTestWordForm(word, 2);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
            }

            if (word.IsSuffix("s"))
            {
                testWord = GetTestWordForm(word, 1);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
            }
            #endregion //Handle plurals

            #region Handle verbs
            //Common
            if (word.IsSuffix("ing"))
            {
                // The 'e' form is tried first, so 'making' resolves to 'make' rather than 'mak',
                // while 'walking' falls through to 'walk'.
                testWord = GetTestWordForm(word, 3, "e");
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
                testWord = GetTestWordForm(word, 3);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
            }

            // Requires more than three characters, so words such as 'red' and 'bed' are not
            // stripped.
            if (word.IsSuffix("ed") && word.Length > 3)
            {
                testWord = GetTestWordForm(word, 2, "e");
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
                testWord = GetTestWordForm(word, 2);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }

                // When the two characters before 'ed' are equal, the doubled consonant is dropped
                // too. In 'stopped', positions len-4 and len-3 both hold 'p', so 'stop' is tried.
                if (word.Length > 5 && word[word.Length - 4] == word[word.Length - 3])
                {
                    //handle worded like 'bundled' & 'bunned'
                    testWord = GetTestWordForm(word, 3);
                    index = await App.Database.GetWordIndexAsync(testWord);
                    if (index != -1)
                    {
                        return new GlobalIndex { Id = index, Word = testWord };
                    }
                }
            }
            #endregion //Handle verbs

            #region Handle special cases
            // 'firemen' becomes 'fireman' by dropping 'en' and appending 'an'.
            if (word.IsSuffix("men"))
            {
                //men = man (as a measure)
                testWord = GetTestWordForm(word, 2, "an");
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
            }

            // 'biggest' tries 'bigg', then 'bigge', and 'largest' reaches 'large' through the
            // second guess. Words of four characters or fewer, such as 'best', are skipped.
            if (word.IsSuffix("est") && word.Length > 4)
            {
                testWord = GetTestWordForm(word, 3);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
                testWord = GetTestWordForm(word, 2);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
            }

            // Tries removing 'er', then removing only 'r', so 'taller' gives 'tall' and 'later'
            // gives 'late' on the second try.
            if (word.IsSuffix("er"))
            {
                testWord = GetTestWordForm(word, 2);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
                testWord = GetTestWordForm(word, 1);
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
                testWord = GetTestWordForm(word, 2, "e");
                index = await App.Database.GetWordIndexAsync(testWord);
                if (index != -1)
                {
                    return new GlobalIndex { Id = index, Word = testWord };
                }
            }
            #endregion //Handle special cases

            return null;
        }

        public static async Task<string> GetWordByIndexAsync(int index)
        {
            var word = await App.Database.GetWordByIndexAsync(index);
            return word;
        }

        public static async Task<string> GetCheckedLinksResultAsync(string linksString, CancellationToken ct)
        {
            // Passes the caller's cancellation token through to the database query.
            var result = await App.Database.GetCheckedLinksResultAsync(linksString, ct);
            return result;
        }

        private static string _localHomepage;
        /// <summary>
        /// Cached homepage template. The ad placeholders are left in so GetLocalHomepageContent can
        /// fill them on each call, and unlike the entry templates it does not go through
        /// ApplyStylesForiOS.
        /// </summary>
        public static string LocalHomepage
        {
            get
            {
                if (string.IsNullOrEmpty(_localHomepage))
                {
                    _localHomepage = Utility.GetTextFileResource("LocalHomepage.html");
                    _localHomepage = _localHomepage.Replace("%CustomStyles%", Utility.GetHomepageCustomStyles());
                    _localHomepage = _localHomepage.Replace("%OpenSearchCode%", Utility.GetOpenSrearchCode());
                    _localHomepage = _localHomepage.Replace("%ImageData%", Utility.GetHomepageIcon());
                    _localHomepage = _localHomepage.Replace("%AppHeader%", Utility.GetHomepageAppHeader());
                    _localHomepage = _localHomepage.Replace("%TypeWordHere%", Utility.GetSearchBarPlaceholder());
                    _localHomepage = _localHomepage.Replace("%AppDescription%", AppHomepageConfig.Description);
                    _localHomepage = _localHomepage.Replace("%copyright%", Utility.GetOfflineCopyright());
                    _localHomepage = _localHomepage.Replace("%app_version%", Utility.GetAppVersionHtml());
                }
                return _localHomepage;
            }
        }

        public static string GetLocalHomepageContent()
        {
            // Fills the ad placeholders on a fresh copy each call, passing an empty word to the ad
            // script because no entry is shown.
            string result = LocalHomepage.Replace("%OfflineAdsScript%", Utility.GetOfflieAdsScriptTag(""))
                .Replace("%bottom_ad%", Utility.GetOfflieBottomAd());
            return result;
        }

        /// <summary>
        /// Builds a plain-text summary of an acronyms entry, used only on iOS; other platforms and
        /// non-acronym apps get an empty string. A single acronym gives just its word. With more,
        /// up to five are numbered, so three entries A, B and C give '1. A. 2. B. 3. C. '.
        /// </summary>
        public static string GetOfflineContentDesciption(ContentInfo content)
        {
            if (Device.OS != TargetPlatform.iOS) return "";
            var contentDescription = "";
            if (Utility.IsAcronyms())
            {
                if (content.Acronyms.Count < 2)
                {
                    contentDescription = content.Acronyms[0].Word;
                }
                else
                {
                    var count = Math.Min(content.Acronyms.Count, 5);
                    for (int i = 0; i < count; i++)
                    {
                        contentDescription += ((i + 1) + ". " + content.Acronyms[i].Word + ". ");
                    }
                }
            }
            return contentDescription;
        }

        /// <summary>
        /// Renders the acronyms as a two-column table with one row per acronym, each tagged with
        /// its category in data-cat. The description span is added only when the acronym has a
        /// description, and an empty list yields a table with headers only.
        /// </summary>
        public static string GetAcronymsContentHtml(ContentInfo content)
        {
            const string tableHeader = "<table id='AcrFinder' style='border-spacing:0'><thead><tr><th>Acronym</th><th>Definition</th></tr></thead><tbody>";
            string tableBody = "";
            foreach (Acronym acronym in content.Acronyms)
            {
                var description = !string.IsNullOrEmpty(acronym.Description) ? string.Format("<span class='illustration'>{0}</span>", acronym.Description) : "";
                tableBody += string.Format("<tr data-cat='{0}'><td class='acr'>{1}</td><td>{2} {3}</td></tr>", acronym.Category, acronym.Abbreviation, acronym.Word, description);
            }
            const string tableFooter = "</tbody></table>";
            var table = tableHeader + tableBody + tableFooter;
            return string.Format("<section data-src='acr'>{0}</section>", table);
        }

        /// <summary>
        /// Returns null on cancellation, on a blank response and on any error, so callers must
        /// treat null as having no suggestions. Cancellation is checked before the request, after
        /// the response arrives and after the body is read, so a stale result is never parsed. The
        /// 5-second timeout limits requests that are never cancelled.
        /// </summary>
        public static async Task<List<GlobalIndex>> GetWebSuggestionsAsync(string search, CancellationToken ct)
        {
            // The template's {0} receives the URL-encoded search text.
            string wordListUrl = string.Format(Utility.GetWebSuggestionsUrlTemplate(), WebUtility.UrlEncode(search));
            
            //the user may type new search word faster than we download the result from the previous word, so we can freeze the app
            //to prevent this added the cancelation token
            try
            {
                using (var httpClient = new HttpClient(new NativeMessageHandler()))
                {
                    // The default user agent is cleared, and the app's agent string is sent in a
                    // custom Gardaria-UA header instead.
                    httpClient.DefaultRequestHeaders.UserAgent.Clear();
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Gardaria-UA", Environment.Current.UserAgent);
                    httpClient.Timeout = TimeSpan.FromSeconds(5);

                    if (ct.IsCancellationRequested)
                        return null;

                    using (HttpResponseMessage response = await httpClient.GetAsync(wordListUrl, ct))
                    {
                        if (ct.IsCancellationRequested)
                            return null;

                        byte[] resultsBytes = await response.Content.ReadAsByteArrayAsync();
                        if (ct.IsCancellationRequested)
                            return null;
                        // The body is always decoded as UTF-8 before parsing.
                        return ParseSuggestionsList(Encoding.UTF8.GetString(resultsBytes, 0, resultsBytes.Length));
                    }
                }
            }
            catch (Exception e)
            {
                // A cancelled or timed-out GetAsync surfaces as an exception, so it is logged and
                // returns null like any other failure.
                Gardaria.Commons.Log.Logger.Error(e, "Error getting suggestions");
                return null;
            }
        }

        /// <summary>
        /// Expects CRLF-separated rows with the word in the first tab-separated field; other fields
        /// are ignored and every Id is 0. Blank input gives null rather than an empty list. For
        /// 'cat\t12\r\ncar\t9\r\n', the result holds cat and car.
        /// </summary>
        private static List<GlobalIndex> ParseSuggestionsList(string rawSuggestions)
        {
            if (string.IsNullOrWhiteSpace(rawSuggestions))
                return null;
            string[] rowsList = rawSuggestions.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (rowsList.Length < 1)
                return null;
            
            var resultList = new List<GlobalIndex>();
            foreach (string suggestion in rowsList)
            {
                string[] sugEntry = suggestion.Split('\t');
                resultList.Add(new GlobalIndex{Id = 0, Word = sugEntry[0]});
            }

            return resultList;
        }
    }
}
