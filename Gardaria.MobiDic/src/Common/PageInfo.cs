/*
 * Describes one dictionary page, which is a word lookup, the home page (blank Word) or a special
 * page given by URL. It builds the URL to load, a log label, and a '###'-delimited setting string
 * that FromSettingsString parses back. "HOME_PAGE" or a blank setting maps back to the shared
 * HomePage instance. Equality and hashing use only the trimmed, lowercased Word and the
 * SearchMode, so pages that differ only in Id, Date or Title compare equal.
 */
using System;
using System.Globalization;
using Gardaria.Commons.Log;
using Gardaria.MobiDic.Utils;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Common
{
    public class PageInfo
    {
        /// <summary>
        /// FromSettingsString returns this same instance for every home-page setting, so changing
        /// its properties affects all holders; CreateCopy gives a separate shallow copy.
        /// </summary>
        public static PageInfo HomePage = new PageInfo { Id = -1, Word = string.Empty, SearchMode = SearchMode.Regular, NeedsCheck = false, Title = string.Empty};

        private const string DateTimeFormat = "yyyyMMddHHmmss";

        public int Id { get; set; }
        public string Word { get; set; }
        public DateTime Date { get; set; }
        public SearchMode SearchMode { get; set; }
        public bool NeedsCheck { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string SpecialPageUrl { get; set; }
        public bool IsSpecial { get { return !string.IsNullOrWhiteSpace(SpecialPageUrl); } }
        public bool IsWordNotFound { get; set; }

        public string GetHeadWord()
        {
            return string.IsNullOrEmpty(Title) ? Word : Title;
        }

        public bool IsHomepage()
        {
            return string.IsNullOrWhiteSpace(Word);
        }

        /// <summary>
        /// Determines if this instance of pageinfo should be logged for bookmarking, history, etc.
        /// </summary>
        public bool IsBookmarkable()
        {
            return !string.IsNullOrWhiteSpace(GetHeadWord()) && !IsHomepage() && !IsSpecial && !IsWordNotFound && SearchMode == SearchMode.Regular;
        }

        public string GetPageInfo()
        {
            if (IsHomepage())
                return "HOME_PAGE";

            if (IsSpecial)
                return "SPECIAL_PAGE";

            return string.Format("Word={0}, SearchMode={1}", Word, SearchMode);
        }

        public string GetUrl()
        {
            // For example, a URL of "x?a=1" gets "&GardariaOpeningSpecialPage=1" and a URL of "x"
            // gets "?GardariaOpeningSpecialPage=1".
            if (IsSpecial)
                return SpecialPageUrl + (SpecialPageUrl.Contains("?") ? "&" : "?") + "GardariaOpeningSpecialPage=1";

            string pageUrl = IsHomepage() ? "http://www.lexicon-portal.example/_/mdict-hp.aspx" : string.Format("http://ar.lexicon-portal.example/_/mdict.aspx?h=1&word={0}", Utility.UrlEncodeWord(Word));
            // Both base URLs are checked for '?', so the user-agent parameter is joined with '&'
            // after the word query and with '?' on the home page.
            pageUrl = pageUrl + (pageUrl.Contains("?") ? "&" : "?") + "GardariaUA=" + Utility.GetUrlEncodedUserAgent();

            if(Device.OS == TargetPlatform.iOS)
                pageUrl = pageUrl + "&r=" + Utility.GetRandom();

            return pageUrl;
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
                return false;

            var other = obj as PageInfo;

            if (other == null)
                return false;

            // Trimming and lowercasing make "Bank " and "bank" the same page when their SearchMode
            // matches.
            return Word.Trim().ToLower() == other.Word.Trim().ToLower() && SearchMode == other.SearchMode;
        }

        public override int GetHashCode()
        {
            // Built from the same normalized Word and SearchMode as Equals, so equal pages hash
            // alike.
            return Word.Trim().ToLower().GetHashCode() ^ SearchMode.GetHashCode();
        }

        public PageInfo CreateCopy()
        {
            return (PageInfo)MemberwiseClone();
        }

        public string ToSettingString()
        {
            if (IsHomepage())
                return "HOME_PAGE";

            // Eight fields in a fixed order: Id, Word, Date, SearchMode as an integer, NeedsCheck,
            // Title, SpecialPageUrl and IsWordNotFound. FromSettingsString reads them back by
            // position.
            return Id + "###" + Word + "###" + Date.ToString(DateTimeFormat, CultureInfo.InvariantCulture) + "###" + Convert.ToInt32(SearchMode) + "###" + (NeedsCheck ? "1" : "0") + "###" + Title + "###" + SpecialPageUrl + "###" + (IsWordNotFound ? "1" : "0");
        }

        public static PageInfo FromSettingsString(string setting)
        {
            if (string.IsNullOrWhiteSpace(setting) || setting == "HOME_PAGE")
                return HomePage;

            PageInfo pageInfo = null;

            try
            {
                // Splitting keeps empty entries, so an empty Title or SpecialPageUrl still holds
                // its position.
                var splitted = setting.Split(new[]{"###"}, StringSplitOptions.None);
                pageInfo = new PageInfo
                    {
                        Id = int.Parse(splitted[0]),
                        Word = splitted[1],
                        Date = ExtractDateTime(splitted[2]),
                        SearchMode = ExtractSearchMode(splitted[3]),
                        NeedsCheck = splitted[4] == "1",
                        Title = splitted[5],
                        SpecialPageUrl = (splitted.Length > 6) ? splitted[6] : "",
                        IsWordNotFound = (splitted.Length > 7 && splitted[7] == "1")
                    };
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error deserializing PageInfo");
            }

            return pageInfo;
        }

        static SearchMode ExtractSearchMode(string searchModeString)
        {
            var result = SearchMode.Regular;

            try
            {
                // A non-numeric value falls back to Regular. Enum.ToObject accepts any integer,
                // even one with no named SearchMode member.
                result = (SearchMode) Enum.ToObject(typeof (SearchMode), int.Parse(searchModeString));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error deserializing SearchMode");
            }

            return result;
        }

        static DateTime ExtractDateTime(string dateTimeString)
        {
            DateTime result;

            if (DateTime.TryParseExact(dateTimeString, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                return result;

            // An unparsable date yields DateTime.MinValue instead of failing the whole
            // deserialization.
            return new DateTime();
        }
    }
}
