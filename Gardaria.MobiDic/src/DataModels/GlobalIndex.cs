/*
 * Index entry keyed by Word for SQLite.Net, whose display color depends on the offline state.
 */
using Gardaria.Core;
using SQLite.Net.Attributes;

namespace Gardaria.MobiDic.DataModels
{
    public class GlobalIndex
    {
        [PrimaryKey]
        public string Word { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// Not persisted. When working offline, entries with Id above zero get #404040 and entries
        /// with Id zero or below get #CCCCCC. Online, every entry gets #404040.
        /// </summary>
        [Ignore]
        public string StringColor
        {
            get
            {
                if (Infrastructure.IsWorkingOffline)
                {
                    if (Id > 0)
                        return "#404040";
                    else
                        return "#CCCCCC";
                }
                else
                    return "#404040";
            }
        }

        [Ignore]
        public bool IsFromRecent { get; set; }
    }
}
