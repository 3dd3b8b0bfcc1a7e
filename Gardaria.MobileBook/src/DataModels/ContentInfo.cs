/*
 * Maps rows of the GlobalIndex table to one content entry, linking an article to its neighbours
 * and its headword.
 */
using System.Collections.Generic;
using SQLite.Net.Attributes;

namespace Gardaria.MobileBook.DataModels
{
    [Table("GlobalIndex")]
    public class ContentInfo
    {
        public string Word { get; set; }

        public int Id { get; set; }

        public byte IsHeadWord { get; set; }

        public string HeadWord { get; set; }

        public string Url { get; set; }

        public int ArticleId { get; set; }

        public int? NextArticleId { get; set; }

        public int? PrevArticleId { get; set; }

        public int ArticleNumber { get; set; }

        public int HeadwordArticleId { get; set; }

        /// <summary>
        /// The [Ignore] members below are not database columns, so a query leaves them unset and
        /// they hold in-memory values only.
        /// </summary>
        [Ignore]
        public string Html { get; set; }

        [Ignore]
        public QuizData Quiz { get; set; }

        [Ignore]
        public string Description { get; set; }

        [Ignore]
        public List<Acronym> Acronyms { get; set; }
    }
}
