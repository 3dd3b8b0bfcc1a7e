/*
 * Gathers app-wide static helpers for a Xamarin.Forms dictionary app. It covers stored counters
 * for page views and rating reminders, navigation page setup, parsing and building of dictionary
 * word URLs, share and feedback actions, and HTML, CSS and JavaScript snippets injected into the
 * content web view. Setting changes write to Environment.Current.ApplicationSettings and then call
 * SaveApplicationSettings so they persist; several of them also log a tracking event or raise the
 * ad-state event. Platform services are resolved lazily from DependencyService and cached in
 * static fields. The broken-link scripts work as a pair: GetCheckBrokenLinksJs records links on
 * window.ContentPage, and GetRemoveBrokenLinksJs later reads that state by position.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Gardaria.Commons.Log;
using Gardaria.Core;
using Gardaria.MobiDic.AutoBuild;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.DataModels;
using Gardaria.MobiDic.Localization;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Reflection;
using Gardaria.MobiDic.Modes;
using Environment = Gardaria.Core.Environment;

namespace Gardaria.MobiDic.Utils
{
    public static class Utility
    {
        /// <summary>
        /// Null until first use; after that, the checker resolved from DependencyService is reused.
        /// </summary>
        private static INetworkConnectionChecker _networkChecker;
        /// <summary>
        /// Filled lazily by the PlatformUtils property and then reused for every later call.
        /// </summary>
        private static IPlatformUtils _platformUtils;
        /// <summary>
        /// Holds the find-in-page script with its callback placeholder already replaced; when null
        /// or empty, it is rebuilt on the next access.
        /// </summary>
        private static string _findInPageScript;

        /// <summary>
        /// Shared by GetDateStringKey and GetCurrentPageDate, so stored keys and parsed page words
        /// must both follow this pattern: full month name, day without padding, comma, four-digit
        /// year.
        /// </summary>
        public const string HolidayCalendarDateFormat = "MMMM d, yyyy";

        public static ApplicationSettings Settings { get { return Environment.Current.ApplicationSettings; } }

        /// <summary>
        /// Backed by _rateRemindCounter, where -1 means not yet read. The first get loads the
        /// stored value, defaulting to 0, and later gets return the cached copy. Every set updates
        /// both the cache and storage.
        /// </summary>
        public static int RateRemindCounter
        {
            get
            {
                if (_rateRemindCounter == -1)
                {
                    _rateRemindCounter = Infrastructure.Storage.Get("RateRemindCount", 0);
                }
                return _rateRemindCounter;
            }
            set
            {
                _rateRemindCounter = value;
                Infrastructure.Storage.Put("RateRemindCount", _rateRemindCounter);
            }
        }

        /// <summary>
        /// Reads the stored page-view count, adds one and writes it back, returning the new total.
        /// Any storage exception yields -1, which callers can tell apart from a real count because
        /// a real count is at least 1.
        /// </summary>
        public static int IncreasePageViewedCounter()
        {
            try
            {
                var viewed = Infrastructure.Storage.Get("PagesViewed", 0) + 1;
                Infrastructure.Storage.Put("PagesViewed", viewed);
                return viewed;
            }
            catch { return -1; }
        }

        /// <summary>
        /// Returns how many viewed pages to wait before the next rating prompt. Counters 0 and 1
        /// give 30. From 2 on, the value is 3 to the power of the counter times 10: 2 gives 90 and
        /// 3 gives 270. A failure while reading the counter returns -2.
        /// </summary>
        public static int GetNextRateReminder()
        {
            const int firstRemind = 30;
            const double baseDelta = 10;

            try
            {
                if (RateRemindCounter < 2)
                    return firstRemind;

                return (int)Math.Ceiling(Math.Pow(3, RateRemindCounter) * baseDelta);
            }
            catch { return -2; }
        }

        private static Color ToolbarColor
        {
            get { return Device.OS != TargetPlatform.Android ? Color.FromRgb(227, 227, 227) : Color.Silver; }
        }

        private static Color ToolbarTextColor
        {
            get { return Device.OS != TargetPlatform.Android ? Color.FromRgb(0, 122, 255) : Color.FromHex("#646464"); }
        }

        public static Page GetNavigationPage(ContentPage contentPage, string title = null, bool hideToolbar = false)
        {
            var navigationPage = new NavigationPage(contentPage)
            {
                BarBackgroundColor = ToolbarColor,
            };

            // iOS keeps its default bar text color; other platforms get ToolbarTextColor.
            if (Device.OS != TargetPlatform.iOS)
                navigationPage.BarTextColor = ToolbarTextColor;

            if (!string.IsNullOrEmpty(title))
                navigationPage.Title = title;

            // The flag is set on the wrapped content page rather than on the navigation page,
            // because the attached property is read from the page shown inside the stack.
            if (hideToolbar)
                NavigationPage.SetHasNavigationBar(contentPage, false);

            return navigationPage;
        }

        public static void RemoveNavigationToolbarForiOS(BindableObject page)
        {
            if (Device.OS == TargetPlatform.iOS)
                NavigationPage.SetHasNavigationBar(page, false);
        }

        public static bool IsInternetAvailable()
        {
            // Resolved on the first call and cached, so later calls skip the DependencyService
            // lookup.
            if (_networkChecker == null)
                _networkChecker = DependencyService.Get<INetworkConnectionChecker>();

            return _networkChecker.IsNetworkConnected();
        }

        public static IPlatformUtils PlatformUtils
        {
            get
            {
                if (_platformUtils == null)
                    _platformUtils = DependencyService.Get<IPlatformUtils>();

                return _platformUtils;
            }
        }

        public static bool CanUseOffline()
        {
            return true;
        }

        public static void SetStayOfflineMode(bool stayOffline)
        {
            Settings.StayOffline = stayOffline;
            Environment.Current.SaveApplicationSettings();

            // The tracked event follows the value just stored, so the log matches the persisted
            // setting.
            if (Settings.StayOffline)
            {
                Logger.Track(TrackEvent.StayOffline_TurnOn);
            }
            else
            {
                Logger.Track(TrackEvent.StayOffline_TurnOff);
            }
        }

        /// <summary>
        /// Returns null for empty input or when no word can be extracted. A special page skips word
        /// extraction: it gets the placeholder word and its full URL, with NeedsCheck false.
        /// Ordinary word pages are marked NeedsCheck true.
        /// </summary>
        public static PageInfo GetPageFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            if (IsSpecialPageUrl(url))
            {
                return new PageInfo
                {
                    Word = "SPECIAL_PAGE",
                    SearchMode = SearchMode.Regular,
                    SpecialPageUrl = url,
                    NeedsCheck = false
                };
            }

            var word = GetWordFromUrl(url);

            if (string.IsNullOrEmpty(word))
                return null;

            return new PageInfo
            {
                Word = word,
                SearchMode = SearchMode.Regular,
                NeedsCheck = true
            };
        }

        public static string GetWordFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return "";

            var word = "";

            // Local pages start with the base URL. iOS keeps only the last path segment. Other
            // platforms strip the base prefix and keep everything after it, which can include
            // further segments.
            if (url.StartsWith(Environment.Current.BaseUrl))
            {
                if (Device.OS == TargetPlatform.iOS)
                    word = url.Split('/').Last();
                else
                    word = url.Replace(Environment.Current.BaseUrl, string.Empty);
            }
            else // online mode
            {
                // Online links carry the word as the final query parameter, and everything after
                // the last marker is taken. For example, a URL ending in "?h=1&word=kitab" yields
                // "kitab". Without the marker, the word stays empty.
                var marker = "&word=";
                var index = url.LastIndexOf(marker);
                if (index >= 0)
                {
                    var start = index + marker.Length;
                    var length = url.Length - start;

                    word = url.Substring(start, length);
                }
            }

            // Both branches are decoded, so escapes such as %20 and a plus sign turn into spaces.
            // An empty word stays empty.
            return UrlDecodeWord(word);
        }

        public static bool IsExternalLink(string url)
        {
            // A link counts as external only when it matches none of the two online dictionary
            // endpoints, the local base URL or a special page.
            return !url.StartsWith("http://ar.lexicon-portal.example/_/mdict.aspx")
                && !url.StartsWith(Environment.Current.BaseUrl)
                && !url.StartsWith("http://www.lexicon-portal.example/_/mdict-hp.aspx")
                && !IsSpecialPageUrl(url);
        }

        public static bool IsOnlineLink(string url)
        {
            return url.StartsWith("http://www.lexicon-portal.example/_/mdict-hp.aspx")
                || url.StartsWith("http://ar.lexicon-portal.example/_/mdict.aspx");
        }
 
        public static string GetWordUrl(string word)
        {
            // Builds one HTML list item. The word is URL-encoded inside the href but inserted
            // unchanged as the link text. The href carries the same path pattern that the
            // broken-link scripts search for.
            return "<li><a href=\"" + string.Format("http://ar.lexicon-portal.example/_/mdict.aspx?h=1&word={0}", UrlEncodeWord(word)) + "\">" + word + "</a></li>";
        }

        public static string GetWordUrl(GlobalIndex wordItem)
        {
            return GetWordUrl(wordItem.Word);
        }

       public static string UrlDecode(string url)
        {
            return WebUtility.UrlDecode(url);
        }

        public static string UrlDecodeWord(string word)
        {
            return UrlDecode(word);
        }

        public static string UrlEncodeWord(string word)
        {
            return WebUtility.UrlEncode(word);
        }

        public static string GetPageShareUrl(PageInfo page)
        {
            // Share links use the site root plus the encoded word, not the mdict endpoint used by
            // GetWordUrl.
            var template = "http://ar.lexicon-portal.example/{0}";
            return string.Format(template, UrlEncodeWord(page.Word));
        }

        public static string GetPageShareMessage(PageInfo page)
        {
            return page.GetHeadWord() + ": " + GetPageShareUrl(page);
        }

        public static string GetTextShareMessage(PageInfo page, string text)
        {
            return text + ": " + GetPageShareUrl(page);
        }

        public static string GetAppShareMessage()
        {
            // Joins the app name, the Device.OS name and the store link supplied by the platform
            // IMarketLink service.
            var appName = "Arabic Dictionary by Gardaria";
            var platform = GetPlatformName();
            var link = GetAppInAppStoreUrl();
            return string.Format("{0} for {1}: {2}", appName, platform, link);
        }

        public static string GetAppInAppStoreUrl()
        {
            return DependencyService.Get<IMarketLink>().GetAppInAppStoreLink();
        }

        public static string GetPlatformName()
        {
            return Device.OS.ToString();
        }

        public static string GetFeedbackSubject()
        {
            var appName = "Arabic Dictionary";
            return string.Format("{0} {1} feedback", appName, Environment.Current.AppVersion);
        }

        public static string GetFeedbackMessage()
        {
            var appName = "Arabic Dictionary by Gardaria";
            var os = string.Format("{0} {1}", GetPlatformName(), Environment.Current.OsVersion);
            // Starts with two line breaks, so the app, version, OS and device line sits below two
            // empty lines.
            return string.Format("\n\n{0} {1}: {2} / {3}", appName, Environment.Current.AppVersion, os, Environment.Current.DeviceName);
        }

        public static void ShareApp()
        {
            var msg = GetAppShareMessage();
            Infrastructure.Sharer.Share(msg, GardariaLocalizer.GetString("ShareApp"));

            Logger.Track(TrackEvent.ShareApp);
        }

        public static void RateUsNow()
        {
            // The rate status is set to Rated and saved right after the store request, whatever
            // the user then does in the store.
            Infrastructure.Sharer.OpenAppInStore(null);
            Logger.Track(TrackEvent.RateUs);

            Environment.Current.ApplicationSettings.RateStatus = RateStatus.Rated;
            Environment.Current.SaveApplicationSettings();
        }

        public static void OpenRecommendedApps()
        {
            Infrastructure.Sharer.OpenRecommendedAppsInStore();
            Logger.Track(TrackEvent.OpenRecommendedApps);
        }

        public static void SendFeedback()
        {
            var subject = GetFeedbackSubject();
            var message = GetFeedbackMessage();
            Infrastructure.Sharer.SendEmail("support@lexicon-portal.example", subject, message, GardariaLocalizer.GetString("SendFeedback"));
            Logger.Track(TrackEvent.SendFeedback);
        }

        public static void SetFontSize(int fontSize)
        {
            Settings.FontSize = fontSize;
            Environment.Current.SaveApplicationSettings();
        }

        public static bool IsSuffix(this string word, string suffix)
        {
            // True only when the word ends with the suffix and is at least two characters longer
            // than it. With suffix "ing", "sing" fails (4 is not greater than 4) but "being"
            // passes (5 is greater than 4).
            return word.EndsWith(suffix) && word.Length > suffix.Length + 1;
        }

        public static string RemoveDiacritics(this string text)
        {
            return PlatformUtils.RemoveDiacritics(text);
        }

        public static string GetTextFileResource(string fileName)
        {
            var result = "";

            // The file name is appended to the assembly's resource namespace prefix before the
            // embedded stream is looked up and read to the end as text.
            var stream = typeof(Utility).GetTypeInfo().Assembly.GetManifestResourceStream("Gardaria.MobiDic." + fileName);
            using (var sr = new StreamReader(stream))
            {
                result = sr.ReadToEnd();
            }

            return result;
        }

        public static string GetUrlEncodedUserAgent()
        {
            return WebUtility.UrlEncode(Environment.Current.UserAgent);
        }

        public static string GetRandom()
        {
            // Takes the first eight characters of a new GUID string, all hex digits.
            // GetOfflieAdsScriptTag uses it as a varying query value.
            return System.Guid.NewGuid().ToString().Substring(0, 8);
        }

        public static int StrToIntDef(string s, int def)
        {
            int result;
            // Returns def whenever int.TryParse fails, including null, empty, non-numeric or
            // overflowing input.
            return int.TryParse(s, out result) ? result : def;
        }

        public static void RemoveAdsPurchased(bool purchased)
        {
            Settings.IsRemoveAdsBought = purchased;
            Environment.Current.SaveApplicationSettings();

            // Only a purchase raises the ad-state event; setting the flag back to false just saves
            // it.
            if (purchased)
                Gardaria.Core.Infrastructure.OnAdStateUpdated();
        }

        public static bool IsRemoveAdsBought()
        {
            return Environment.Current.ApplicationSettings.IsRemoveAdsBought;
        }

        public static string GetJsWrap(string js)
        {
            // Runs the code inside an immediately invoked function whose catch drops any error, so
            // a failing snippet stops silently. The function body also makes a top-level return
            // inside js valid.
            return " (function() { try { " + js + "; } catch(e) {} })(); ";
        }

        public static string EncodeUrlsForJs(string js)
        {
            // html encode href targets on android kitkat 4.4+ to avoid OS redirect (bug)
            if (Device.OS == TargetPlatform.Android && Environment.Current.IsKitKatOrAbove)
            {
                // Each href value is matched non-greedily up to the next quote and replaced with
                // its URL-encoded form. Other platforms get js back unchanged.
                js = Regex.Replace(js, "href=\"(.*?)\"", (m) =>
                {
                    return "href=\"" + System.Net.WebUtility.UrlEncode(m.Groups[1].Value) + "\"";
                });
            }

            return js;
        }

        public static string GetAddVersionJs()
        {
            // Appends the version span to the element with id "about" only when that element
            // exists and no app_version element is present yet, so running it twice still adds a
            // single copy.
            return "var f = document.getElementById('about'); if (f && !document.getElementById('app_version')) {f.innerHTML += '" + GetAppVersionHtml() + "';}";
        }

        public static string GetAppVersionHtml()
        {
            return string.Format("<span id=\"app_version\" style=\"text-align:center;font-size:x-small\">Version: {0}</span>", Environment.Current.AppVersion);
        }

        /// <summary>
        /// Builds the script that collects dictionary word links on the current page. Anchors whose
        /// href contains the word-link path are grouped under window.ContentPage.pageLinks, keyed
        /// by href. The distinct hrefs are listed in window.ContentPage.hrefs and joined with
        /// "|##|". An existing window.ContentPage stops the script at once, so it does its work one
        /// time per page load.
        /// </summary>
        public static string GetCheckBrokenLinksJs()
        {
            string js;

            if (Device.OS == TargetPlatform.iOS)
            {
                // iOS gets a self-invoking expression. Its value is the script result: the joined
                // string, or '' when the script has already run.
                js = " (function() {" +
"    if (window.ContentPage) return '';" +
"    window.ContentPage = { pageLinks: {}, hrefs: [] };" +
"    var arr = document.querySelectorAll('a');" +
"    for (var i = 0; i < arr.length; i++) {" +
"      var href = arr[i].href;" +
"     if (href && href.indexOf('mdict.aspx?h=1&word=') > 0) {" +
"        var linkArray = window.ContentPage.pageLinks[href] || [];" +
"        linkArray.push(arr[i]);" +
"        window.ContentPage.pageLinks[href] = linkArray;" +
"      }" +
"    }" +
"    var hrefs = window.ContentPage.hrefs = [];" +
"    for (var k in window.ContentPage.pageLinks) hrefs.push(k);" +
"    hrefs = hrefs.filter(function(value, index, self) {" +
"      return self.indexOf(value) === index;" +
"    });" +
"    var linksStr = hrefs.join('|##|');" +
"    return linksStr;" +
"  })() ";
            }
            else
            {
                // Other platforms get bare statements with a top-level return, so the script must
                // run inside a function body, such as the one GetJsWrap builds. A non-empty list
                // is handed to the Xamarin.checkBrokenLinks bridge instead of being returned.
                js = " if (window.ContentPage) return;" +
"  window.ContentPage = { pageLinks: {}, hrefs: [] };" +
"  var arr = document.querySelectorAll('a');" +
"  for (var i = 0; i < arr.length; i++) {" +
"    var href = arr[i].href;" +
"   if (href && href.indexOf('mdict.aspx?h=1&word=') > 0) {" +
"      var linkArray = window.ContentPage.pageLinks[href] || [];" +
"      linkArray.push(arr[i]);" +
"      window.ContentPage.pageLinks[href] = linkArray;" +
"    }" +
"  }" +
"  var hrefs = window.ContentPage.hrefs = [];" +
"  for (var k in window.ContentPage.pageLinks) hrefs.push(k);" +
"  hrefs = hrefs.filter(function(value, index, self) {" +
"    return self.indexOf(value) === index;" +
"  });" +
"  var linksStr = hrefs.join('|##|');" +
"  if (linksStr == '') return;" +
"  Xamarin.checkBrokenLinks(linksStr); ";
            }

            return js;
        }

        /// <summary>
        /// linksIndexes is a comma-separated list aligned by position with
        /// window.ContentPage.hrefs, so the check script must have run on the same page first. Each
        /// entry other than 1 unwraps every anchor for that href and keeps its inner HTML as plain
        /// content. For example, "1,0,1" unwraps only the links of the second href. The string is
        /// inserted into the script between single quotes.
        /// </summary>
        public static string GetRemoveBrokenLinksJs(string linksIndexes)
        {
            var js = " if (!window.ContentPage || !window.ContentPage.pageLinks) return;" +
"  var hrefs = window.ContentPage.hrefs;" +
"  var linksIndexes = '" + linksIndexes + "';" +
"  var indexesArray = linksIndexes.split(',');" +
"  for (var i = 0; i < indexesArray.length; i++) {" +
"    if (indexesArray[i] != 1) {" +
"      var href = hrefs[i];" +
"      var linkNodes = window.ContentPage.pageLinks[href];" +
"      for (var j = 0; j < linkNodes.length; j++) {" +
"        var linkNode = linkNodes[j];" +
"        linkNode.outerHTML = linkNode.innerHTML;" +
"      }" +
"    }" +
"  } ";

            return js;
        }

        public static string FindInPageScript
        {
            get
            {
                // Built once per process. The embedded search.js is loaded and its callback
                // placeholder replaced. On iOS the script returns the result count; other
                // platforms pass it to the Xamarin.findOnPageResult bridge.
                if (string.IsNullOrEmpty(_findInPageScript))
                {
                    _findInPageScript = GetTextFileResource("search.js");
                    var callback = Device.OS == TargetPlatform.iOS ? " return tfdSearchResultCount; " : " Xamarin.findOnPageResult(tfdSearchResultCount); ";
                    _findInPageScript = _findInPageScript.Replace("%find_in_page_callback%", callback);
                }

                return _findInPageScript;
            }
        }

        public static string GetOpenSrearchCode()
        {
            // Android calls the openSearch bridge only when it exists as a function. iOS navigates
            // to a custom-scheme URL instead. Any other platform throws.
            if (Device.OS == TargetPlatform.Android)
            {
                return " if (Xamarin && typeof Xamarin.openSearch == 'function') Xamarin.openSearch(); ";
            }

            if (Device.OS == TargetPlatform.iOS)
            {
                return " location.href = 'dic://action/openSearch'; ";
            }

            throw new NotImplementedException("Need to implement this platform first!");
        }

        public static string GetDateStringKey(DateTime searchDate)
        {
            // No format provider is passed, so month names follow the current culture.
            // GetCurrentPageDate parses with the localizer culture instead.
            return searchDate.ToString(HolidayCalendarDateFormat);
        }

        public static DateTime GetCurrentPageDate(PageInfo currentPage)
        {
            // A null, homepage, special or wordless page falls back to the current UTC date.
            if (currentPage == null || currentPage.IsHomepage() || currentPage.IsSpecial || string.IsNullOrEmpty(currentPage.Word))
                return DateTime.UtcNow; // if homepage that show today

            try
            {
                // A word without a comma is treated as a month name and day, and the current UTC
                // year is appended after ", " before matching HolidayCalendarDateFormat. A word
                // that still fails to parse also yields the current UTC date.
                string dateText = currentPage.Word.IndexOf(",") != -1 ? currentPage.Word : currentPage.Word + ", " + DateTime.UtcNow.Year;
                // Month names are matched in the localizer culture, falling back to the invariant
                // culture when none is set.
                var culture = GardariaLocalizer.Culture ?? System.Globalization.CultureInfo.InvariantCulture;
                DateTime result;
                return DateTime.TryParseExact(dateText, HolidayCalendarDateFormat, culture, System.Globalization.DateTimeStyles.None, out result) 
                    ? result 
                    : DateTime.UtcNow; // or today
            }
            catch
            {
                return DateTime.UtcNow;
            }
        }

        public static string GetOfflieAdsScriptTag(string word = "")
        {
            // Returns an empty string once ads are removed. Otherwise it emits a script tag that
            // waits for the window load event and then appends a script element for the ad URL.
            // That URL carries the encoded word, the encoded user agent and a random value. The
            // three branches use addEventListener, attachEvent or onload, whichever the page
            // supports first.
            if (Settings.IsRemoveAdsBought)
                return string.Empty;
            
            var url = string.Format("http://www.lexicon-portal.example/_/misc/app-ads.aspx?word={0}&GardariaUA={1}&r={2}", 
                              WebUtility.UrlEncode(word), GetUrlEncodedUserAgent(), GetRandom());

            return "<script type='text/javascript'> " +
                "\tfunction downloadJSAtOnload() { " +
                "\t\tvar element = document.createElement('script'); " +
                "\t\telement.src = '" + url + "'; " +
                "\t\tdocument.body.appendChild(element); " +
                "\t} " +
                "\tif (window.addEventListener) " +
                "\t\twindow.addEventListener('load', downloadJSAtOnload, false); " +
                "\telse if (window.attachEvent) " +
                "\t\twindow.attachEvent('onload', downloadJSAtOnload); " +
                "\telse window.onload = downloadJSAtOnload; " +
                "</script> ";
        }

        public static string GetOfflieTopAd()
        {
            // Empty after the remove-ads purchase; otherwise an empty container div with its own
            // id and margin.
            if (Settings.IsRemoveAdsBought)
                return string.Empty;
            return "<div id='ad1' style='margin-top:8px'></div>";
        }

        public static string GetOfflieBottomAd()
        {
            // Same rule as the top placeholder: the container is left out once ads are bought.
            if (Settings.IsRemoveAdsBought)
                return string.Empty;
            return "<div id='ad2' style='margin-bottom:6px'></div>";
        }

        public static bool IsHolidayCalendar()
        {
            return false;
        }

        public static bool IsChinese()
        {
            return false;
        }

        public static bool IsAcronyms()
        {
            return false;
        }

        public static bool IsRightToLeft()
        {
            return true;
        }

        public static string GetContentRtl()
        {
            // IsRightToLeft returns true, so content gets the dir attribute here and GetStylesRtl
            // adds its separator margin.
            if (!IsRightToLeft())
                return "";

            return " dir=\"rtl\" ";
        }

        public static string GetStylesRtl()
        {
            if (!IsRightToLeft())
                return "";

            return " hr.hmsep{margin:12px 0 16px 0} ";
        }

        public static bool IsSpecialPageUrl(string url)
        {
            // The pronunciation key page is the only kind checked here; GetPageFromUrl and
            // IsExternalLink both depend on this test.
            return IsPronunciationKeyUrl(url);
        }

        public static bool IsPronunciationKeyUrl(string url)
        {
            return url.Contains("www.lexicon-portal.example/_/pk_ipa.htm");
        }

        public static bool IsOpeningSpecialPage(string url)
        {
            // A special page being opened is recognized by an extra query flag in its URL on top
            // of the special-page check.
            return IsSpecialPageUrl(url) && url.Contains("GardariaOpeningSpecialPage=1");
        }

        public static string GetAcronymStyles()
        {
            // CSS is produced only when IsAcronyms is true; that method returns false, so the
            // result is empty.
            if (!IsAcronyms())
                return "";

            string styles = " select{font-size:1.1rem} ";
            styles += " tbody tr:nth-child(even) {background-color:#E5EDF7}" +
                " tr.odd {background-color:#FFF !important;} tr.even {background-color:#E5EDF7 !important;} " +
                " td,th {border-top:1px solid #bbb;text-align:left;padding-left:3px;padding-right:2px} " +
                " table {border-bottom:1px solid #C5C5C5} " +
                " th {background-color:#CFDFF3;text-align:center} " + 
                " span.InactiveLink {background-color:#CFDFF3;border:1px dotted #94A3FF !important;} ";

            return styles;
        }

        public static string GetHomepageCustomStyles()
        {
            // Follows the same IsAcronyms gate as GetAcronymStyles, so the homepage gets no extra
            // styles.
            if (!IsAcronyms())
                return "";

            string styles = "";
            styles += " body {background-color:#F8F8F8} " + 
                " .logo {width:150px;height:150px} div.main {margin-top:10px} h2.header {margin-top:0} ";
            return styles;
        }

        public static string GetHomepageAppHeader()
        {
            return string.Format("<h2 class='header'>{0}<br/><span class='comp'>by Gardaria</span></h2>", "Arabic Dictionary");
        }

        public static string GetOfflineCopyright()
        {
            string str = @"<strong style='margin-top:25px'>Copyright © 2003-%year% <a href='http://www.gardaria.example'>Gardaria, Inc</a></strong>";
            // The %year% placeholder is replaced with the current local year.
            return str.Replace("%year%", DateTime.Now.Year.ToString());
        }

        public static string GetSearchBarPlaceholder()
        {
            // The fixed acronym prompt is chosen only when IsAcronyms is true; otherwise the
            // localized placeholder is returned.
            if (IsAcronyms())
                return "Enter acronym...";

            return GardariaLocalizer.GetString("SearchBarPlaceholder");
        }

        public static string GetHomepageIcon()
        {
            if (Device.OS == TargetPlatform.Android)
                return AppHomepageConfig.AndroidIcon;

            if (Device.OS == TargetPlatform.iOS)
                return AppHomepageConfig.iOSIcon;

            // Only Android and iOS have configured icons; any other platform throws.
            throw new NotImplementedException("Need to implement this platform first!");
        }

        public static bool IsWikipedia
        {
            get { return false; }
        }

        /// <summary>
        /// Tied to IsWikipedia: every non-wiki build uses the database.
        /// </summary>
        public static bool UseDatabase { get { return !IsWikipedia; } }

        public static string GetWebSuggestionsUrlTemplate()
        {
            // Throws InvalidOperationException unless IsWikipedia is true. The {0} slot takes the
            // search query.
            if (!IsWikipedia)
                throw new InvalidOperationException("Only for Wiki build");

            return "http://www.lexicon-portal.example/_/search/suggest.ashx?query={0}&tabs=16&v=2";
        }

        public static async void ConfirmAndClearRecent(ContentPage page, Action callback)
        {
            // The method is async void, so callers cannot await it or catch its exceptions. Only
            // when the user picks Yes is the recent list cleared, saved to file and callback run;
            // No leaves everything untouched.
            var result = await page.DisplayAlert(string.Empty, 
                AppResources.ClearAllRecentPagesPrompt, AppResources.Yes, AppResources.No);
            if (result)
            {
                var app = (App)Application.Current;
                app.Recent.Clear();
                app.Recent.SaveToFile();
                callback();
            }
        }

        public static void UpdateShowAdMobBottomAdParameter(string showAdMobBottomAd, bool notifyListeners = true)
        {
            // Values are stored lowercased. When a non-blank stored value already equals the new
            // one, nothing is saved or raised. Otherwise the value is persisted and, if
            // notifyListeners is true, the ad-state event fires.
            if (!string.IsNullOrWhiteSpace(Settings.ShowAdMobBottomAd) && Settings.ShowAdMobBottomAd == showAdMobBottomAd.ToLower())
                return;

            Settings.ShowAdMobBottomAd = showAdMobBottomAd.ToLower();
            Environment.Current.SaveApplicationSettings();

            if (notifyListeners)
                Gardaria.Core.Infrastructure.OnAdStateUpdated();
        }

        /// <summary>
        /// True only when ads are not bought and the stored value reads "true" in any letter case.
        /// </summary>
        public static bool NeedShowAdMobBottomAd { get { return !IsRemoveAdsBought() && Settings.ShowAdMobBottomAd.ToLower() == "true"; } }

        /// <summary>
        /// -1 marks the counter as not yet loaded from storage; RateRemindCounter replaces it on
        /// the first read.
        /// </summary>
        private static int _rateRemindCounter = -1;
    }
}
