/*
 * Static helpers shared by the app's pages cover navigation setup, URL and word parsing, sharing
 * and feedback, quiz scoring, rate-reminder counting, and strings of HTML, CSS and JavaScript
 * injected into the web views. A few values are resolved lazily and cached in static fields: the
 * network checker, the platform helpers, the rate counter and the find-in-page script. Setting
 * changes are written back through SaveApplicationSettings, and counters through Storage. The
 * broken-link scripts work as a pair: the check script records links on window.ContentPage, and
 * the remove script later reads that same object by index. Build-kind checks such as IsBook and
 * IsAcronyms return fixed values, which decides which style and placeholder branches can run.
 */
using Gardaria.Core;
using Gardaria.Commons.Log;
using static Gardaria.Core.Infrastructure;
using Environment = Gardaria.Core.Environment;
using Gardaria.MobileBook.AutoBuild;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Modes;
using ModernHttpClient;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

#pragma warning disable 4014
namespace Gardaria.MobileBook.Utils
{
    public static class Utility
    {
        /// <summary>
        /// Resolved from DependencyService on first use by IsInternetAvailable and reused
        /// afterwards.
        /// </summary>
        private static INetworkConnectionChecker _networkChecker;
        private static IPlatformUtils _platformUtils;

        /// <summary>
        /// Holds search.js after its callback placeholder is filled in; FindInPageScript fills it
        /// on first read.
        /// </summary>
        private static string _findInPageScript;

        /// <summary>
        /// Shared by GetDateStringKey and GetCurrentPageDate, so keys produced by one can be parsed
        /// back by the other: month name, day without a leading zero, a comma, and a four-digit
        /// year.
        /// </summary>
        public const string HolidayCalendarDateFormat = "MMMM d, yyyy";

        /// <summary>
        /// Read from Environment.Current on every access, so callers always see the current
        /// settings object; changes persist only after SaveApplicationSettings.
        /// </summary>
        public static ApplicationSettings Settings
        {
            get { return Environment.Current.ApplicationSettings; }
        }

        /// <summary>
        /// -1 is the sentinel for "not yet loaded from Storage"; any other value is the cached
        /// count.
        /// </summary>
        private static int _rateRemindCounter = -1;

        public static int RateRemindCounter
        {
            get
            {
                // The first read loads the stored count, defaulting to 0 when none exists.
                // Assigning -1 through the setter would make the next read reload from Storage.
                if (_rateRemindCounter == -1)
                {
                    _rateRemindCounter = Storage.Get("RateRemindCount", 0);
                }
                return _rateRemindCounter;
            }
            set
            {
                _rateRemindCounter = value;
                // The setter updates the cache and persists the value at once, so cache and
                // storage stay equal.
                Storage.Put("RateRemindCount", _rateRemindCounter);
            }
        }

        /// <summary>
        /// Increments the persisted page-view count and returns the new total, for example stored 4
        /// gives 5. Any storage failure returns -1 instead of throwing.
        /// </summary>
        public static int IncreasePageViewedCounter()
        {
            try
            {
                var pagesViewed = Storage.Get("PagesViewed", 0);
                pagesViewed++;
                Storage.Put("PagesViewed", pagesViewed);
                return pagesViewed;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Gives the page-view threshold for the next rate prompt. Counter values 0 and 1 give 30.
        /// For 2 and up the result is ceil(3^n * 10): 2 gives 90 and 3 gives 270. Any exception
        /// gives -2.
        /// </summary>
        public static int GetNextRateReminder()
        {
            try
            {
                if (RateRemindCounter < 2)
                    return 30;
                return (int)Math.Ceiling(Math.Pow(3, RateRemindCounter) * 10);
            }
            catch
            {
                return -2;
            }
        }
        
        private static Color ToolbarColor
        {
            get
            {
                // Android uses the named Silver color; every other platform gets a fixed RGB
                // value.
                if (Device.OS == TargetPlatform.Android)
                    return Color.Silver;

                return Color.FromRgb(0xE3, 0xE3, 0xE3);
            }
        }

        private static Color ToolbarTextColor
        {
            get
            {
                if (Device.OS == TargetPlatform.Android)
                    return Color.FromHex("#646464");
                return Color.FromRgb(0x00, 0x7A, 0xFF);
            }
        }

        /// <summary>
        /// Wraps the content page in a NavigationPage with the platform toolbar color. Bar text
        /// color is set on every platform except iOS. A title is applied only when it is non-empty.
        /// </summary>
        public static Page GetNavigationPage(ContentPage contentPage, string title = null, bool hideToolbar = false)
        {
            var navigationPage = new NavigationPage(contentPage) { BarBackgroundColor = ToolbarColor };
            if (Device.OS != TargetPlatform.iOS)
                navigationPage.BarTextColor = ToolbarTextColor;
            if (!string.IsNullOrEmpty(title))
                navigationPage.Title = title;
            // The flag is set on the content page passed in, not on the NavigationPage itself.
            if (hideToolbar)
                NavigationPage.SetHasNavigationBar(contentPage, false);
            return navigationPage;
        }

        public static void RemoveNavigationToolbarForiOS(BindableObject page)
        {
            // Has no effect on Android or other non-iOS platforms.
            if (Device.OS == TargetPlatform.iOS)
                NavigationPage.SetHasNavigationBar(page, false);
        }

        /// <summary>
        /// The checker is looked up once and then reused for every later call.
        /// </summary>
        public static bool IsInternetAvailable()
        {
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

        /// <summary>
        /// IsOfflineOnly returns true in this code because IsBook returns true.
        /// </summary>
        public static bool CanUseOffline()
        {
            return IsOfflineOnly();
        }

        /// <summary>
        /// The setting is saved before the matching on or off event is tracked, so the event
        /// reflects a value that has already been persisted.
        /// </summary>
        public static void SetStayOfflineMode(bool stayOffline)
        {
            Settings.StayOffline = stayOffline;
            Environment.Current.SaveApplicationSettings();
            if (Settings.StayOffline)
            {
                Logger.Track(TrackEvent.TurnOnStayOffline);
            }
            else
            {
                Logger.Track(TrackEvent.TurnOffStayOffline);
            }
        }

        /// <summary>
        /// Returns null for an empty URL or when no word can be extracted. Special pages get a
        /// placeholder word and NeedsCheck false, and they keep the URL itself. Ordinary pages
        /// carry the decoded word with NeedsCheck true.
        /// </summary>
        public static PageInfo GetPageFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (IsSpecialPageUrl(url))
                return new PageInfo { Word = "SPECIAL_PAGE", SearchMode = SearchMode.Regular, SpecialPageUrl = url, NeedsCheck = false };

            string word = GetWordFromUrl(url);
            if (string.IsNullOrEmpty(word)) return null;
            return new PageInfo { Word = word, SearchMode = SearchMode.Regular, NeedsCheck = true };
        }

        public static string GetWordFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return "";
            string word = "";
            // For URLs under BaseUrl, iOS takes the last path segment, while other platforms strip
            // the BaseUrl prefix, so any deeper path stays in the word there.
            if (url.StartsWith(Environment.Current.BaseUrl))
            {
                if (Device.OS == TargetPlatform.iOS)
                    word = url.Split('/').Last();
                else
                    word = url.Replace(Environment.Current.BaseUrl, string.Empty);
            }
            else
            {
                // When "&word=" is missing, the URL carries no word.
                var paramStart = url.LastIndexOf("&word=") + 6;
                // LastIndexOf returns -1 when the marker is absent, which makes paramStart 5, so
                // the check against 6 means "found". With "...&word=cat" the word is everything
                // after the marker: "cat".
                if (paramStart >= 6)
                    word = url.Substring(paramStart, url.Length - paramStart);
            }
            // WebUtility.UrlDecode also turns '+' into a space, so "ice+cream" becomes "ice
            // cream".
            return UrlDecodeWord(word);
        }

        /// <summary>
        /// A URL is external only if it matches none of the known lookup prefixes, the base URL, or
        /// a special page.
        /// </summary>
        public static bool IsExternalLink(string url)
        {
            return !url.StartsWith("http://acronyms.thefreedictionary.com/_/mdict.aspx") && !url.StartsWith(Environment.Current.BaseUrl) && !url.StartsWith("http://www.thefreedictionary.com/_/mdict-hp.aspx") && !IsSpecialPageUrl(url);
        }

        public static bool IsOnlineLink(string url)
        {
            return url.StartsWith("http://www.thefreedictionary.com/_/mdict-hp.aspx") || url.StartsWith("http://acronyms.thefreedictionary.com/_/mdict.aspx");
        }

        /// <summary>
        /// Builds an HTML list item whose href carries the URL-encoded word, while the link text is
        /// the word as given. For example, "a b" gives word=a+b in the href and "a b" as the text.
        /// </summary>
        public static string GetWordUrl(string word)
        {
            return string.Format("<li><a href=\"{0}\">{1}</a></li>", string.Format("http://acronyms.thefreedictionary.com/_/mdict.aspx?h=1&word={0}", UrlEncodeWord(word)), word);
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
            // AppConfig.ShareUrlPrefix is used as a format string, and the page's WordUrl fills
            // its {0} slot.
            return string.Format(AppConfig.ShareUrlPrefix, page.WordUrl);
        }

        public static string GetPageShareMessage(PageInfo page)
        {
            // Produces "headword: share URL". GetTextShareMessage uses the same shape with the
            // given text in place of the headword.
            return page.GetHeadWord() + ": " + GetPageShareUrl(page);
        }

        public static string GetTextShareMessage(PageInfo page, string text)
        {
            return text + ": " + GetPageShareUrl(page);
        }

        public static string GetAppShareMessage()
        {
            return string.Format("{0} for {1}: {2}", "Complete English Grammar Rules", GetPlatformName(), GetAppInAppStoreUrl());
        }

        public static string GetAppInAppStoreUrl()
        {
            // The store link is looked up through DependencyService on every call; it is not
            // cached.
            return DependencyService.Get<IMarketLink>().GetAppInAppStoreLink();
        }

        public static string GetPlatformName()
        {
            return Device.OS.ToString();
        }

        public static string GetFeedbackSubject()
        {
            return string.Format("{0} feedback {1}", "Complete English Grammar Rules", Environment.Current.AppVersion);
        }

        public static string GetFeedbackMessage()
        {
            // The two leading newlines put blank lines ahead of the app, version, platform, OS
            // version and device line.
            return string.Format("\n\n{0} {1}: {2} {3} / {4}", "Complete English Grammar Rules", Environment.Current.AppVersion, GetPlatformName(), Environment.Current.OsVersion, Environment.Current.DeviceName);
        }

        public static void ShareApp()
        {
            var message = GetAppShareMessage();
            Infrastructure.Sharer.Share(message, GardariaLocalizer.GetString("ShareApp"));
            Logger.Track(TrackEvent.ShareApp);
        }

        public static void RateUsNow()
        {
            Infrastructure.Sharer.OpenAppInStore(null);
            Logger.Track(TrackEvent.ScheduleRateConfirmContinue);
            // Marks the app as rated and saves this as soon as the store is asked to open; the
            // code does not check whether the user actually rated it.
            Environment.Current.ApplicationSettings.RateStatus = RateStatus.Rated;
            Environment.Current.SaveApplicationSettings();
        }

        public static void OpenRecommendedApps()
        {
            Infrastructure.Sharer.OpenRecommendedAppsInStore();
            Logger.Track(TrackEvent.ClickOurApps);
        }

        public static void SendFeedback()
        {
            var subject = GetFeedbackSubject();
            var body = GetFeedbackMessage();
            Infrastructure.Sharer.SendEmail("developer@publisher.example", subject, body, GardariaLocalizer.GetString("SendFeedback"));
            Logger.Track(TrackEvent.SendFeedback);
        }

        public static void SetFontSize(int fontSize)
        {
            Settings.FontSize = fontSize;
            Environment.Current.SaveApplicationSettings();
        }

        /// <summary>
        /// True only when the word ends with the suffix and keeps at least two characters in front
        /// of it. With suffix "ness", "xness" gives 5 &gt; 5, which is false, while "goodness"
        /// gives 8 &gt; 5, which is true.
        /// </summary>
        public static bool IsSuffix(string word, string suffix)
        {
            //don't strip suffix for short "not", "ness", etc.
            return word.EndsWith(suffix) && word.Length > suffix.Length + 1;
        }

        public static string RemoveDiacritics(string text)
        {
            return PlatformUtils.RemoveDiacritics(text);
        }
        
        public static string GetTextFileResource(string fileName)
        {
            // The resource name is "Gardaria.MobileBook." plus fileName, for example
            // "...search.js". If no resource matches, the stream is null and the StreamReader
            // constructor throws ArgumentNullException.
            Stream resourceStream = typeof(Utility).GetTypeInfo().Assembly.GetManifestResourceStream("Gardaria.MobileBook." + fileName);
            var content = "";
            using (var reader = new StreamReader(resourceStream))
            {
                content = reader.ReadToEnd();
            }
            return content;
        }

        public static string GetUrlEncodedUserAgent()
        {
            return WebUtility.UrlEncode(Environment.Current.UserAgent);
        }

        public static string GetRandom()
        {
            // Takes the first 8 hex characters of a new GUID. The ad URL uses them as its r
            // parameter, so each request differs.
            return Guid.NewGuid().ToString().Substring(0, 8);
        }

        /// <summary>
        /// Extension method: returns def for null, for non-integer text, or for values outside the
        /// int range such as "99999999999".
        /// </summary>
        public static int StrToIntDef(this string s, int def)
        {
            int result;
            if (int.TryParse(s, out result))
                return result;
            return def;
        }

        public static bool IsRemoveAdsBought()
        {
            return true;
        }

        public static string GetJsWrap(string js)
        {
            // Runs the script inside an immediately invoked function and swallows any exception,
            // so a failing snippet does not stop later page scripts.
            return " (function() { try { " + js + "; } catch(e) {} })(); ";
        }

        public static string EncodeUrlsForJs(string js)
        {
            // Rewriting happens only on Android KitKat or later; elsewhere the script is returned
            // unchanged.
            if (Device.OS != TargetPlatform.Android || !Environment.Current.IsKitKatOrAbove)
            {
                return js;
            }
            return Regex.Replace(js, "href=\"(.*?)\"", m => "href=\"" + WebUtility.UrlEncode(m.Groups[1].Value) + "\"");
        }

        public static string GetAddVersionJs()
        {
            // The app_version id check makes the script idempotent: running it again does not
            // append a second version line to the 'about' element.
            return "var f = document.getElementById('about'); if (f && !document.getElementById('app_version')) {f.innerHTML += '" + GetAppVersionHtml() + "';}";
        }

        public static string GetAppVersionHtml()
        {
            return string.Format("<span id=\"app_version\" style=\"text-align:center;font-size:x-small\">Version: {0}</span>", Environment.Current.AppVersion);
        }

        public static string GetCheckBrokenLinksJs()
        {
            string js;
            // Both variants collect anchors whose href contains the lookup marker, group the nodes
            // by href in window.ContentPage.pageLinks, and store the distinct hrefs in insertion
            // order in window.ContentPage.hrefs, joined by '|##|'. The window.ContentPage guard
            // makes a second run do nothing.
            if (Device.OS == TargetPlatform.iOS)
            {
                js = " (function() {    if (window.ContentPage) return '';    window.ContentPage = { pageLinks: {}, hrefs: [] };    var arr = document.querySelectorAll('a');    for (var i = 0; i < arr.length; i++) {      var href = arr[i].href;     if (href && href.indexOf('mdict.aspx?h=1&word=') > 0) {        var linkArray = window.ContentPage.pageLinks[href] || [];        linkArray.push(arr[i]);        window.ContentPage.pageLinks[href] = linkArray;      }    }    var hrefs = window.ContentPage.hrefs = [];    for (var k in window.ContentPage.pageLinks) hrefs.push(k);    hrefs = hrefs.filter(function(value, index, self) {      return self.indexOf(value) === index;    });    var linksStr = hrefs.join('|##|');    return linksStr;  })() ";
            }
            else
            {
                // This variant uses top-level return statements, so it must run inside a function
                // body such as the one GetJsWrap produces. Rather than returning the joined
                // string, it hands it to Xamarin.checkBrokenLinks, and it skips that call when no
                // links were found.
                js = " if (window.ContentPage) return;  window.ContentPage = { pageLinks: {}, hrefs: [] };  var arr = document.querySelectorAll('a');  for (var i = 0; i < arr.length; i++) {    var href = arr[i].href;   if (href && href.indexOf('mdict.aspx?h=1&word=') > 0) {      var linkArray = window.ContentPage.pageLinks[href] || [];      linkArray.push(arr[i]);      window.ContentPage.pageLinks[href] = linkArray;    }  }  var hrefs = window.ContentPage.hrefs = [];  for (var k in window.ContentPage.pageLinks) hrefs.push(k);  hrefs = hrefs.filter(function(value, index, self) {    return self.indexOf(value) === index;  });  var linksStr = hrefs.join('|##|');  if (linksStr == '') return;  Xamarin.checkBrokenLinks(linksStr); ";
            }
            return js;
        }

        public static string GetRemoveBrokenLinksJs(string linksIndexes)
        {
            // linksIndexes is a comma-separated list whose position i matches hrefs[i] from the
            // check script. Any entry that is not 1 (loose comparison, so '1' counts as 1) unwraps
            // every anchor for that href and keeps its inner HTML. With "1,0", the second href's
            // links lose their anchors. The script does nothing unless the check script ran first,
            // and it also needs a function body for its return.
            var js = " if (!window.ContentPage || !window.ContentPage.pageLinks) return;  var hrefs = window.ContentPage.hrefs;  var linksIndexes = '" + linksIndexes + "';  var indexesArray = linksIndexes.split(',');  for (var i = 0; i < indexesArray.length; i++) {    if (indexesArray[i] != 1) {      var href = hrefs[i];      var linkNodes = window.ContentPage.pageLinks[href];      for (var j = 0; j < linkNodes.length; j++) {        var linkNode = linkNodes[j];        linkNode.outerHTML = linkNode.innerHTML;      }    }  } ";
            return js;
        }

        public static string FindInPageScript
        {
            get
            {
                // The check is on emptiness, so an empty search.js resource would be reloaded on
                // every read.
                if (string.IsNullOrEmpty(_findInPageScript))
                {
                    _findInPageScript = GetTextFileResource("search.js");
                    // iOS gets the result count as the script's return value; other platforms
                    // receive it through the Xamarin.findOnPageResult bridge call.
                    var findInPageCallback = Device.OS == TargetPlatform.iOS ? " return tfdSearchResultCount; " : " Xamarin.findOnPageResult(tfdSearchResultCount); ";
                    _findInPageScript = _findInPageScript.Replace("%find_in_page_callback%", findInPageCallback);
                }
                return _findInPageScript;
            }
        }

        public static string GetOpenSrearchCode()
        {
            if (Device.OS == TargetPlatform.Android)
                return " if (Xamarin && typeof Xamarin.openSearch == 'function') Xamarin.openSearch(); ";
            // iOS opens search by navigating to a custom-scheme URL. Any platform other than
            // Android or iOS throws.
            if (Device.OS == TargetPlatform.iOS)
                return " location.href = 'dic://action/openSearch'; ";
            throw new NotImplementedException("Need to implement this platform first!");
        }

        public static string GetDateStringKey(DateTime searchDate)
        {
            // Formats with the current culture, so month names follow that culture.
            return searchDate.ToString(HolidayCalendarDateFormat);
        }

        public static DateTime GetCurrentPageDate(PageInfo currentPage)
        {
            // Home, special and wordless pages, as well as a null page, all fall back to the
            // current UTC time.
            if (currentPage == null || currentPage.IsHomepage() || currentPage.IsSpecial || string.IsNullOrEmpty(currentPage.Word)) return DateTime.UtcNow;

            var date = DateTime.UtcNow;
            try
            {
                string dateStr;
                // A word with no comma is assumed to lack a year, so ", " plus the current UTC
                // year is appended before parsing.
                if (currentPage.Word.IndexOf(",") != -1)
                    dateStr = currentPage.Word;
                else
                    dateStr = currentPage.Word + ", " + DateTime.UtcNow.Year;
                // Parsing uses the localizer's culture when one is set and InvariantCulture
                // otherwise. A failed parse falls back to UtcNow; a successful one has
                // DateTimeKind Unspecified.
                var culture = GardariaLocalizer.Culture ?? CultureInfo.InvariantCulture;
                if (DateTime.TryParseExact(dateStr, HolidayCalendarDateFormat, culture, DateTimeStyles.None, out date))
                    return date;
                return DateTime.UtcNow;
            }
            catch
            {
                return DateTime.UtcNow;
            }
        }

        public static string GetOfflieAdsScriptTag(string word = "")
        {
            if (Settings.IsRemoveAdsBought)
            {
                return string.Empty;
            }
            // The word and user agent are URL-encoded. GetRandom makes each URL unique.
            var url = string.Format("http://www.thefreedictionary.com/_/misc/app-ads.aspx?word={0}&GardariaUA={1}&r={2}", WebUtility.UrlEncode(word), GetUrlEncodedUserAgent(), GetRandom());
            // The returned tag defers loading the ad script until the window load event. It tries
            // addEventListener, then attachEvent, then window.onload.
            return "<script type='text/javascript'> \tfunction downloadJSAtOnload() { \t\tvar element = document.createElement('script'); \t\telement.src = '" + url + "'; \t\tdocument.body.appendChild(element); \t} \tif (window.addEventListener) \t\twindow.addEventListener('load', downloadJSAtOnload, false); \telse if (window.attachEvent) \t\twindow.attachEvent('onload', downloadJSAtOnload); \telse window.onload = downloadJSAtOnload; </script> ";
        }

        public static string GetOfflieTopAd()
        {
            if (Settings.IsRemoveAdsBought)
            {
                return string.Empty;
            }
            // Empty div placeholders with ids ad1 and ad2. GetOfflieBottomAd returns the ad2 one.
            return "<div id='ad1' style='margin-top:8px'></div>";
        }

        public static string GetOfflieBottomAd()
        {
            if (Settings.IsRemoveAdsBought)
            {
                return string.Empty;
            }
            return "<div id='ad2' style='margin-bottom:6px'></div>";
        }

        /// <summary>
        /// These build-kind checks return constants, so branches that test them always go the same
        /// way in this build.
        /// </summary>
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

        public static bool IsBook()
        {
            return true;
        }

        public static bool IsOfflineOnly()
        {
            // True here, because IsBook returns true.
            return IsBook() || IsAcronyms();
        }

        public static bool IsRightToLeft()
        {
            return false;
        }

        public static string GetContentRtl()
        {
            // IsRightToLeft returns false, so this and GetStylesRtl return empty strings.
            if (!IsRightToLeft())
            {
                return "";
            }
            return " dir=\"rtl\" ";
        }

        public static string GetStylesRtl()
        {
            if (!IsRightToLeft())
            {
                return "";
            }
            return " hr.hmsep{margin:12px 0 16px 0} ";
        }

        public static bool IsSpecialPageUrl(string url)
        {
            // Only the pronunciation-key page counts as special, matched by a substring anywhere
            // in the URL.
            return IsPronunciationKeyUrl(url);
        }

        public static bool IsPronunciationKeyUrl(string url)
        {
            return url.Contains("www.thefreedictionary.com/_/pk_ipa.htm");
        }

        public static bool IsOpeningSpecialPage(string url)
        {
            // A special page also needs the opening flag in its query to count as opening.
            return IsSpecialPageUrl(url) && url.Contains("GardariaOpeningSpecialPage=1");
        }

        public static string GetAcronymStyles()
        {
            // IsAcronyms returns false, so this method and GetHomepageCustomStyles return empty
            // strings.
            if (!IsAcronyms())
            {
                return "";
            }
            var styles = " select{font-size:1.1rem} ";
            styles += " tbody tr:nth-child(even) {background-color:#E5EDF7} tr.odd {background-color:#FFF !important;} tr.even {background-color:#E5EDF7 !important;}  td,th {border-top:1px solid #bbb;text-align:left;padding-left:3px;padding-right:2px}  table {border-bottom:1px solid #C5C5C5}  th {background-color:#CFDFF3;text-align:center}  span.InactiveLink {background-color:#CFDFF3;border:1px dotted #94A3FF !important;} ";
            return styles;
        }

        public static string GetHomepageCustomStyles()
        {
            if (!IsAcronyms())
            {
                return "";
            }
            var styles = "";
            styles += " body {background-color:#F8F8F8}  .logo {width:150px;height:150px} div.main {margin-top:10px} h2.header {margin-top:0} ";
            return styles;
        }

        public static string GetHomepageAppHeader()
        {
            return string.Format("<h2 class='header'>{0}<br/><span class='comp'>by Gardaria</span></h2>", "Complete English Grammar Rules");
        }

        public static string GetOfflineCopyright()
        {
            var copyright = "<strong style='margin-top:25px'>Copyright © %year% <br><a href='http://publisher.example'>Gardaria International</a></strong>";
            // Uses the local-time year, unlike the UTC values used for page dates.
            return copyright.Replace("%year%", DateTime.Now.Year.ToString());
        }

        public static string GetSearchBarPlaceholder()
        {
            if (Utility.IsAcronyms())
                return "Enter acronym...";
            return GardariaLocalizer.GetString("SearchBarPlaceholder");
        }

        public static string GetHomepageIcon()
        {
            if (Device.OS == TargetPlatform.Android)
                return AppHomepageConfig.AndroidIcon;
            if (Device.OS == TargetPlatform.iOS)
                return AppHomepageConfig.iOSIcon;
            // Any platform other than Android or iOS throws.
            throw new NotImplementedException("Need to implement this platform first!");
        }

        public static bool IsWikipedia
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// True here because IsWikipedia is false.
        /// </summary>
        public static bool UseDatabase
        {
            get
            {
                return !IsWikipedia;
            }
        }

        public static string GetWebSuggestionsUrlTemplate()
        {
            // With IsWikipedia false, every call throws. The template takes the query at {0}.
            if (!IsWikipedia)
                throw new InvalidOperationException("Only for Wiki build");
            return "http://www.thefreedictionary.com/_/search/suggest.ashx?query={0}&tabs=16&v=2";
        }

        /// <summary>
        /// Clears the recent list, saves the file, then runs the callback, and only after the user
        /// confirms. Because the method is async void, it returns to the caller at the first await,
        /// so the callback is the only signal that clearing has finished.
        /// </summary>
        public static async void ConfirmAndClearRecent(ContentPage page, Action callback)
        {
            var confirm = await page.DisplayAlert(string.Empty, AppResources.ClearAllRecentPagesPrompt, AppResources.Yes, AppResources.No);
            if (confirm)
            {
                var app = (App)Application.Current;
                app.Recent.Clear();
                app.Recent.SaveToFile();
                callback();
            }
        }

        /// <summary>
        /// Behaves like ConfirmAndClearRecent, but for quiz results.
        /// </summary>
        public static async void ConfirmAndClearQuizResults(ContentPage page, Action callback)
        {
            var confirm = await page.DisplayAlert(string.Empty, AppResources.ClearAllQuizResultsPrompt, AppResources.Yes, AppResources.No);
            if (confirm)
            {
                var app = (App) Application.Current;
                app.QuizResults.Clear();
                app.QuizResults.SaveToFile();
                callback();
            }
        }

        public static FormattedString GetFormattedString(string encoded)
        {
            // Null, empty or whitespace input returns null rather than an empty FormattedString.
            if (string.IsNullOrWhiteSpace(encoded))
                return null;
            var result = new FormattedString();
            // "||n||" becomes a newline before splitting, and empty segments between "|||"
            // separators are dropped. For example, "b|Hi|||there" gives a bold "Hi" span and a
            // plain "there" span.
            encoded = encoded.Replace("||n||", "\n");
            foreach (var text in encoded.Split(new [] {"|||"}, StringSplitOptions.RemoveEmptyEntries))
            {
                var t = text;
                var attrs = FontAttributes.None;
                if (t.StartsWith("b|"))
                {
                    attrs = FontAttributes.Bold;
                    t = t.Substring(2);
                }
                else if (t.StartsWith("i|"))
                {
                    attrs = FontAttributes.Italic;
                    t = t.Substring(2);
                }
                else if (t.StartsWith("bi|") || t.StartsWith("ib|"))
                {
                    attrs = FontAttributes.Bold | FontAttributes.Italic;
                    t = t.Substring(3);
                }
                // Every span gets the Medium named size for a Label; only the font attributes
                // vary.
                result.Spans.Add(new Span { Text = t, FontAttributes = attrs, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
            }
            return result;
        }

        public static string GetQuizScorePercentage(int questionsCount, int correctAnswers)
        {
            int percents = GetQuizScorePercentageInt(questionsCount, correctAnswers);
            return string.Format("{0}%", percents);
        }

        public static int GetQuizScorePercentageInt(int questionsCount, int correctAnswers)
        {
            // A zero or negative question count gives 0, which avoids dividing by zero.
            if (questionsCount <= 0) return 0;
            if (questionsCount == correctAnswers) return 100;

            // The ratio is rounded to two decimals before scaling. For 2 of 3, 0.666... becomes
            // 0.67 and then 67. For 1 of 8, banker's rounding turns 0.125 into 0.12 and then 12.
            var result = (int)Math.Round(Math.Round((double)correctAnswers / questionsCount, 2) * 100);
            return result;
        }

        public static double GetQuizScoreProgressBarValue(int questionsCount, int correctAnswers)
        {
            if (questionsCount <= 0) return 0;
            // Returns the unrounded ratio in the 0 to 1 range for a progress bar. A full score is
            // returned as exactly 1.
            if (questionsCount == correctAnswers) return 1;

            return (double)correctAnswers / questionsCount;
        }

    }
}
#pragma warning restore 4014
