/*
 * Describes one dictionary page: a word looked up in a search mode, the homepage, or a special
 * page given by URL. It also builds the URL to load for that page. Two pages are equal when their
 * trimmed, case-insensitive words and their search modes match, and PageList relies on this for
 * lookup and removal. ToSettingString and FromSettingsString turn a page into a '###'-separated
 * record and back, with the homepage stored as the HOME_PAGE marker.
 */
using System;
using System.Globalization;
using Gardaria.Commons.Log;
using Gardaria.MobileBook.AutoBuild;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Common
{
	public class PageInfo
	{
		/// <summary>
		/// A culture-independent 14-digit layout used both for writing and parsing Date, so saved
		/// records read back the same on any device.
		/// </summary>
		private const string DateTimeFormat = "yyyyMMddHHmmss";

		public int Id { get; set; }
		public string Word { get; set; }
		public DateTime Date { get; set; }
		public SearchMode SearchMode { get; set; }
		public bool NeedsCheck { get; set; }
		public string Description { get; set; }
		public string Title { get; set; }
		public string SpecialPageUrl { get; set; }
		public bool IsSpecial { get { return !String.IsNullOrWhiteSpace(SpecialPageUrl); } }
		public bool IsWordNotFound { get; set; }
		public int ArticleId { get; set; }
		public int? NextArticleId { get; set; }
		public int? PrevArticleId { get; set; }
		public string WordUrl { get; set; }
		public int ArticleNumber { get; set; }
		public QuizData Quiz { get; set; }

		public string GetHeadWord()
		{
			if (String.IsNullOrEmpty(Title))
			{
				return Word;
			}
			return Title;
		}

		/// <summary>
		/// A blank word or Id 1 both count as the homepage, so HomePage below (Id 1, empty word)
		/// matches either way.
		/// </summary>
		public bool IsHomepage()
		{
			return String.IsNullOrWhiteSpace(Word) || Id == 1;
		}

		public bool IsBookmarkable()
		{
			return !String.IsNullOrWhiteSpace(GetHeadWord())
				&& !IsHomepage() && !IsSpecial && !IsWordNotFound
				&& SearchMode == Common.SearchMode.Regular;
		}

		public string GetPageInfo()
		{
			if (IsHomepage())
			{
				return "HOME_PAGE";
			}

			if (IsSpecial)
			{
				return "SPECIAL_PAGE";
			}

			return "Word=" + Word + ", SearchMode=" + SearchMode;
		}

		/// <summary>
		/// For a regular word such as "run" the URL is PageUrlFormat with {0} set to the encoded
		/// word. On iOS the user-agent and random parameters follow with '&amp;', because that URL
		/// already has a '?'.
		/// </summary>
		public string GetUrl()
		{
			if (IsSpecial)
			{
				// Marks the request as a special page; for "a.aspx?x=1" this yields
				// "a.aspx?x=1&GardariaOpeningSpecialPage=1".
				return SpecialPageUrl + (SpecialPageUrl.Contains("?") ? "&" : "?") + "GardariaOpeningSpecialPage=1";
			}

			string url = IsHomepage() ? AppConfig.HomepageUrl : String.Format(AppConfig.PageUrlFormat, Utility.UrlEncodeWord(this.Word));

			if (Device.OS == TargetPlatform.iOS)
			{
				url += (url.Contains("?") ? "&" : "?") + "GardariaUA=" + Utility.GetUrlEncodedUserAgent() + "&r=" + Utility.GetRandom();
			}
			return url;
		}

		#region logic
		/// <summary>
		/// Only Word and SearchMode decide equality. Id, Title, Date and the article ids are
		/// ignored, so two saved visits of the same word compare equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			PageInfo other = obj as PageInfo;
			if (other == null)
			{
				return false;
			}

			return this.Word.Trim().ToLower() == other.Word.Trim().ToLower() && this.SearchMode == other.SearchMode;
		}

		public override int GetHashCode()
		{
			return Word.GetHashCode() ^ SearchMode.GetHashCode();
		}

		public PageInfo CreateCopy()
		{
			return (PageInfo)MemberwiseClone();
		}

		public bool HasPreviousArticle()
		{
			if (PrevArticleId != null && PrevArticleId > 0)
			{
				return !IsHomepage();
			}

			return false;
		}

		/// <summary>
		/// The homepage always reports a next article even without NextArticleId, while
		/// HasPreviousArticle returns false for it.
		/// </summary>
		public bool HasNextArticle()
		{
			if (NextArticleId != null && NextArticleId > 0)
			{
				return true;
			}

			return IsHomepage();
		}
		#endregion

		#region serializing

		public static PageInfo HomePage = new PageInfo()
		{
			Id = 1,
			Word = String.Empty,
			SearchMode = Common.SearchMode.Regular,
			NeedsCheck = false,
			Title = String.Empty,
			ArticleNumber = 1,
		};

		/// <summary>
		/// FromSettingsString reads the fields back by position, so their order here must match.
		/// Null article ids are written as 0, and HasPreviousArticle and HasNextArticle treat 0 as
		/// no article.
		/// </summary>
		public string ToSettingString()
		{
			if (IsHomepage())
			{
				return "HOME_PAGE";
			}

			string s = Id + "###" +
						Word + "###" +
						Date.ToString(DateTimeFormat, CultureInfo.InvariantCulture) + "###" +
						Convert.ToInt32(SearchMode) + "###" +
						(NeedsCheck ? "1" : "0") + "###" +
						Title + "###" +
						SpecialPageUrl + "###" +
						(IsWordNotFound ? "1" : "0") + "###" +
						WordUrl + "###" +
						ArticleId + "###" +
						(PrevArticleId == null ? 0 : PrevArticleId) + "###" +
						(NextArticleId == null ? 0 : NextArticleId) + "###" +
						ArticleNumber;

			return s;
		}

		/// <summary>
		/// Blank input or the marker returns the single shared HomePage instance. The first six
		/// fields are required: if any is missing or Id fails to parse, the exception is logged and
		/// null is returned. Later fields get defaults when absent, so shorter records still load.
		/// </summary>
		public static PageInfo FromSettingsString(string setting)
		{
			if (string.IsNullOrWhiteSpace(setting) || setting == "HOME_PAGE")
			{
				return HomePage;
			}

			PageInfo p = null;
			try
			{
				string[] s = setting.Split(new string[] { "###" }, StringSplitOptions.None);
				p = new PageInfo
				{
					Id = int.Parse(s[0]),
					Word = s[1],
					Date = ExtractDateTime(s[2]),
					SearchMode = ExtractSearchMode(s[3]),
					NeedsCheck = s[4] == "1",
					Title = s[5],
					SpecialPageUrl = s.Length > 6 ? s[6] : "",
					IsWordNotFound = s.Length > 7 && s[7] == "1",
					WordUrl = s.Length > 8 ? s[8] : "",
					ArticleId = s.Length > 9 ? int.Parse(s[9]) : 0,
					PrevArticleId = s.Length > 10 ? int.Parse(s[10]) : 0,
					NextArticleId = s.Length > 11 ? int.Parse(s[11]) : 0,
					ArticleNumber = s.Length > 12 ? int.Parse(s[12]) : 0,
				};
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error deserializing PageInfo");
			}

			return p;
		}

		/// <summary>
		/// Falls back to Regular when the number can't be parsed, logging the error instead of
		/// failing the whole record.
		/// </summary>
		private static SearchMode ExtractSearchMode(string searchModeString)
		{
			SearchMode searchMode = SearchMode.Regular;
			try
			{
				searchMode = (SearchMode)Enum.ToObject(typeof(SearchMode), int.Parse(searchModeString));
			}
			catch (Exception e)
			{
				Logger.Error(e, "Error deserializing SearchMode");
			}

			return searchMode;
		}

		/// <summary>
		/// An unparseable date yields default(DateTime) rather than failing the record.
		/// </summary>
		private static DateTime ExtractDateTime(string dateTimeString)
		{
			DateTime date;
			if (DateTime.TryParseExact(dateTimeString, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
			{
				return date;
			}
			return new DateTime();
		}
		#endregion
	}
}
