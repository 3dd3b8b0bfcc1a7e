/*
 * Keeps a named, observable list of pages and persists it through the Storage key/value store
 * under that name. Word and title lookups ignore surrounding whitespace and case, while page
 * matches use PageInfo.Equals. ReadFromFile appends stored entries to the current items rather
 * than replacing them. SaveToFile writes the whole list back as settings strings joined by "|||",
 * and logs any failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardaria.Commons.Log;
using static Gardaria.Core.Infrastructure;

namespace Gardaria.MobiDic.Common
{
    public class PageList : ObservableList<PageInfo>
    {
        /// <summary>
        /// The Storage key used for both loading and saving.
        /// </summary>
        string _name;
        public PageList(string name)
        {
            _name = name;
        }

        public bool Contains(string word)
        {
            if (Items.Count == 0 || string.IsNullOrWhiteSpace(word))
                return false;

            foreach (var item in Items)
            {
                // Both sides are trimmed and lowercased, so " Book " matches "book".
                if (item.Word.Trim().ToLower() == word.Trim().ToLower())
                    return true;
            }

            return false;
        }

        public bool ContainsPage(PageInfo page, bool checkTitle = false)
        {
            if (Items.Count == 0 || page == null)
                return false;

            foreach (var item in Items)
            {
                if (item.Equals(page))
                    return true;

                // With checkTitle set, two unequal pages still count as a match when their
                // non-empty titles agree, ignoring case and surrounding spaces.
                if (checkTitle && !string.IsNullOrEmpty(item.Title) && !string.IsNullOrEmpty(page.Title) && item.Title.Trim().ToLower() == page.Title.Trim().ToLower())
                    return true;
            }

            return false;
        }

        public void RemoveItemByWord(string word)
        {
            PageInfo item = null;
            foreach (var pageItem in Items)
            {
                // Unlike Contains, this compares words exactly, and only the first match is
                // removed.
                if (pageItem.Word == word)
                {
                    item = pageItem;
                    break;
                }
            }

            if (item != null)
                this.Remove(item);
        }

        public void RemoveItemByPageInfo(PageInfo page)
        {
            PageInfo item = null;
            foreach (var pageItem in Items)
            {
                if (pageItem.Equals(page))
                {
                    item = pageItem;
                    break;
                }

                // Title matching is always applied here, unlike the optional check in
                // ContainsPage.
                if (!string.IsNullOrEmpty(pageItem.Title) && !string.IsNullOrEmpty(page.Title) && pageItem.Title.Trim().ToLower() == page.Title.Trim().ToLower())
                {
                    item = pageItem;
                    break;
                }
            }

            if (item != null)
                this.Remove(item);
        }

        public void ReadFromFile()
        {
            var data = Storage.Get(_name, string.Empty);

            if (string.IsNullOrWhiteSpace(data))
                return;

            var items = new List<PageInfo>();
            // Empty pieces are dropped, and entries that FromSettingsString turns into null are
            // skipped.
            var dataItems = data.Split(new string[] { "|||" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var di in dataItems)
            {
                var pageInfo = PageInfo.FromSettingsString(di);
                if (pageInfo != null)
                    items.Add(pageInfo);
            }

            this.AddRange(items);
        }

        public void SaveToFile()
        {
            try
            {
                var data = new List<string>();
                foreach (var item in Items)
                {
                    data.Add(item.ToSettingString());
                }

                var dataStr = string.Join("|||", data.ToArray());
                Storage.Put(_name, dataStr);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error saving bookmarks to file");
            }
        }
    }
}
