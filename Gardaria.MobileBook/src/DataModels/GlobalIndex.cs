/*
 * Maps one stored index entry, keyed by its word, to an article and its neighbours, plus two
 * members used only for display.
 */
using SQLite.Net.Attributes;

namespace Gardaria.MobileBook.DataModels
{
    public class GlobalIndex
    {
        /// <summary>
        /// Word is the primary key, so each word can have only one row.
        /// </summary>
        [PrimaryKey]
        public string Word { get; set; } 
        
        public int Id { get; set; } 
        
        public string Url { get; set; } 
        
        public int ArticleId { get; set; } 
        
        public int? NextArticleId { get; set; }

        public int? PrevArticleId { get; set; }

        public int ArticleNumber { get; set; }

        public int QuizQuestionsTotal { get; set; }

        [Ignore]
        public string StringColor
        {
            get { return "#404040"; }
        }

        [Ignore]
        public bool IsFromRecent { get; set; }
    }
}
