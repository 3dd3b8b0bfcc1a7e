/*
 * Keeps a named, observable list of pages, stored under that name as one string in Storage.
 * SaveToFile joins each page's setting string, and ReadFromFile splits that string and parses it
 * back, adding the pages that parse. Lookup and removal match pages by trimmed, case-insensitive
 * word, by PageInfo.Equals, or by title.
 */
using System.Collections.Generic;
using Gardaria.Commons.Log;
using static Gardaria.Core.Infrastructure;

namespace Gardaria.MobileBook.Common
{
	public class PageList : ObservableList<PageInfo>
	{
		private string _name;

		public PageList(string name)
		{
			_name = name;
		}

		public bool Contains(string word)
		{
			if (Items.Count == 0 || string.IsNullOrWhiteSpace(word))
			{
				return false;
			}

			foreach (PageInfo page in Items)
			{
				if (page.Word.Trim().ToLower() == word.Trim().ToLower())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// With checkTitle, a page also matches when both titles are non-empty and equal after
		/// trimming and lowercasing.
		/// </summary>
		public bool ContainsPage(PageInfo page, bool checkTitle = false)
		{
			if (Items.Count == 0 || page == null)
			{
				return false;
			}

			foreach (PageInfo cpage in Items)
			{
				if (cpage.Equals(page))
				{
					return true;
				}

				if (checkTitle && !string.IsNullOrEmpty(cpage.Title) && !string.IsNullOrEmpty(page.Title)
					&& cpage.Title.Trim().ToLower() == page.Title.Trim().ToLower())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Uses an exact, case-sensitive comparison, unlike Contains, and removes only the first
		/// match.
		/// </summary>
		public void RemoveItemByWord(string word)
		{
			PageInfo deleteItem = null;

			foreach (PageInfo i in Items)
			{
				if (i.Word == word)
				{
					deleteItem = i;
					break;
				}
			}

			if (deleteItem != null)
			{
				this.Remove(deleteItem);
			}
		}

		/// <summary>
		/// Matches the way ContainsPage does with checkTitle always on, and removes only the first
		/// matching page.
		/// </summary>
		public void RemoveItemByPageInfo(PageInfo page)
		{
			PageInfo deleteItem = null;

			foreach (PageInfo i in Items)
			{
				if (i.Equals(page))
				{
					deleteItem = i;
					break;
				}

				if (!string.IsNullOrEmpty(i.Title) && !string.IsNullOrEmpty(page.Title) && i.Title.Trim().ToLower() == page.Title.Trim().ToLower())
				{
					deleteItem = i;
					break;
				}
			}

			if (deleteItem != null)
			{
				this.Remove(deleteItem);
			}
		}

		/// <summary>
		/// Existing items are not cleared first, so calling this twice adds the stored pages again.
		/// </summary>
		public void ReadFromFile()
		{
			string pagesString = Storage.Get(_name, string.Empty);
			if (string.IsNullOrWhiteSpace(pagesString))
			{
				return;
			}

			// Records are joined with "|||"; empty segments and records that fail to parse are
			// dropped.
			string[] pages = pagesString.Split(new[] { "|||" }, System.StringSplitOptions.RemoveEmptyEntries);
			List<PageInfo> pagesList = new List<PageInfo>();

			foreach (string strPage in pages)
			{
				PageInfo p = PageInfo.FromSettingsString(strPage);
				if (p != null)
				{
					pagesList.Add(p);
				}
			}

			AddRange(pagesList);
		}

		/// <summary>
		/// Homepage entries are written as HOME_PAGE and are read back as the shared HomePage
		/// instance. Failures are logged, not rethrown.
		/// </summary>
		public void SaveToFile()
		{
			try
			{
				List<string> pages = new List<string>();
				foreach (PageInfo page in Items)
				{
					pages.Add(page.ToSettingString());
				}

				string pagesString = string.Join("|||", pages.ToArray());
				Storage.Put(_name, pagesString);
			}
			catch (System.Exception e)
			{
				Logger.Error(e, "Error saving bookmarks to file");
			}
		}
	}
}
