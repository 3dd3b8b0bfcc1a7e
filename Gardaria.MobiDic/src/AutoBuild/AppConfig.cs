/*
 * Holds fixed build settings for the dictionary app. These are the page, homepage and share
 * address templates, the offered languages and cultures, feature switches, display titles and a
 * database version number.
 */
namespace Gardaria.MobiDic.AutoBuild
{
    public static class AppConfig
    {
        /// <summary>
        /// The {0} placeholder is filled with the looked-up word as the query value when the string
        /// is formatted.
        /// </summary>
        public const string PageUrlFormat = "http://ar.dictionary.example/_/mdict.aspx?h=1&word={0}";

        public const string PageUrlStart = "http://ar.dictionary.example/_/mdict.aspx";

        public const string HomepageUrl = "http://www.dictionary.example/_/mdict-hp.aspx";

        public const string ShareUrlPrefix = "http://ar.dictionary.example/{0}";

        public static string[] AvailableLangs = {"en"};
        public static string[] AvailableCultures = { "en-US" };

        public const bool IsOfflineModeAvailable = true;

        public const bool IsUnicodeIndex = true;

        public const string AppCode = "ArDictP";
        public const string AppTitleShort = "Arabic Dictionary";
        public const string AppTitleFull = "Arabic Dictionary by Gardaria";
        public const string AppIconTitle = "Arabic";

        public const int DatabaseVesrion = 1;
    }
}
