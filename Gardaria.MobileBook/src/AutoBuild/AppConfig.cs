/*
 * Fixed build-time settings: dictionary page and homepage URLs, app titles, language and culture
 * lists, app code, database version and counts. PageInfo.GetUrl fills PageUrlFormat's {0} with the
 * URL-encoded word and uses HomepageUrl for the homepage.
 */
using Xamarin.Forms;

namespace Gardaria.MobileBook.AutoBuild
{
	public static class AppConfig
	{
		/// <summary>
		/// This format already contains '?', so GetUrl appends any further query parameters with
		/// '&amp;'.
		/// </summary>
		public const string PageUrlFormat = "http://acronyms.dictionary.example/_/mdict.aspx?h=1&word={0}";
		public const string PageUrlStart = "http://acronyms.dictionary.example/_/mdict.aspx";
		public const string HomepageUrl = "http://www.dictionary.example/_/mdict-hp.aspx";
		public const string ShareUrlPrefix = "http://www.dictionary.example/{0}.htm";
		public const bool IsOfflineModeAvailable = false;
		public const bool IsUnicodeIndex = false;
		public static string[] AvailableLangs = { "en" };
		public static string[] AvailableCultures = { "en-US" };
		public const string AppCode = "GrammarDict";
		public const string AppTitleShort = "Complete English Grammar Rules";
		public const string AppTitleFull = "Complete English Grammar Rules";
		public const string AppIconTitle = "Grammar";
		public const int DatabaseVesrion = 1;
		public const int ContentsIndex = 1;
		public const int TotalQuizzesCount = 177;
	}
}
