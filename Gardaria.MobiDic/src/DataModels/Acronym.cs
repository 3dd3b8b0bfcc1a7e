/*
 * Plain data record for an abbreviation, its expanded word, a description, a numeric id and a
 * category, with no attributes or logic.
 */
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.Utils;
using SQLite.Net.Attributes;

namespace Gardaria.MobiDic.DataModels
{
    public class Acronym
    {
        public string Abbreviation { get; set; }

        public string Word { get; set; }

        public string Description { get; set; }

        public int Id { get; set; }

        public int Category { get; set; }
    }
}
