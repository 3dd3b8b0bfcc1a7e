/*
 * SQLite.Net maps this row to the GlobalIndex table. Word, Id, IsHeadWord and HeadWord are
 * persisted columns, while Html, Description and Acronyms are ignored by the mapping and exist
 * only in memory.
 */
using System.Collections.Generic;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Utils;
using SQLite.Net.Attributes;

namespace Gardaria.MobiDic.DataModels
{
    [Table("GlobalIndex")]
    public class ContentInfo
    {
        public string Word { get; set; }

        public int Id { get; set; }

        public byte IsHeadWord { get; set; }

        public string HeadWord { get; set; }

        [Ignore]
        public string Html { get; set; }

        [Ignore]
        public string Description { get; set; }

        [Ignore]
        public List<Acronym> Acronyms { get; set; }
    }
}
