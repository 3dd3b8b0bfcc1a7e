using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardaria.Commons.Log;
using Gardaria.Crypting;
using Gardaria.MobiDic.Common;
using Gardaria.MobiDic.DataModels;
using Gardaria.MobiDic.Utils;
using Word = Gardaria.MobiDic.DataModels.Word;
using Xamarin.Forms;

namespace Gardaria.MobiDic.DB
{
    /// <summary>
    /// The offline dictionary: GlobalIndex(Word, Id, IsHeadWord, HeadWord, WordA) maps words (WordA
    /// without diacritics) to entry ids; Word(Txt) holds the entries, 64 to a row, each row Base64
    /// of AES-encrypted, compressed, tab-separated text.
    /// </summary>
    public class DbContext
    {
        private const string Passw = "DB_PASSWORD_PLACEHOLDER";
        private const int RecordsInPack = 64;
        private static readonly byte[] Salt = new byte[32];

        private readonly ISqLite _provider;
        private readonly object _dbLock = new object();

        public DbContext() : this(DependencyService.Get<ISqLite>())
        {
        }

        public DbContext(ISqLite provider)
        {
            if (!Utility.UseDatabase)
                throw new InvalidOperationException("Database can not be used in this build!");
            _provider = provider;
        }

        private Task<T> Run<T>(Func<SQLite.Net.SQLiteConnection, T> query, CancellationToken ct = default(CancellationToken))
        {
            return Task.Run(() =>
            {
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        ct.ThrowIfCancellationRequested();
                        return query(conn);
                    }
                }
            }, ct);
        }

        /// <summary>
        /// The entry of the word (exact, then without diacritics), with its html; null when the word
        /// or its entry is missing.
        /// </summary>
        public async Task<ContentInfo> GetContentByWordAsync(PageInfo page)
        {
            var contentInfo = await GetContentInfoAsync(page.Word, false) ?? await GetContentInfoAsync(page.Word, true);
            if (contentInfo == null)
                return null;

            if (string.IsNullOrEmpty(contentInfo.HeadWord))
                contentInfo.HeadWord = contentInfo.Word;
            contentInfo.Html = await Run(conn => GetContentByIndex(conn, contentInfo.Id));
            return string.IsNullOrEmpty(contentInfo.Html) ? null : contentInfo;
        }

        private Task<ContentInfo> GetContentInfoAsync(string word, bool noDiacritics)
        {
            var sql = "SELECT Word, Id, IsHeadWord, HeadWord FROM [GlobalIndex] WHERE " + (noDiacritics ? "WordA" : "Word") + " = ? LIMIT 1";
            return Run(conn => conn.Query<ContentInfo>(sql, word).FirstOrDefault());
        }

        public Task<List<GlobalIndex>> GetSuggestionsAsync(string search, CancellationToken ct)
        {
            var like = Escape(search) + "%";
            return Run(conn => conn.Query<GlobalIndex>("SELECT Word, Id FROM [GlobalIndex] WHERE Word LIKE ? ESCAPE '\\' ORDER BY Word LIMIT 15", like), ct);
        }

        public Task<List<GlobalIndex>> GetWordsEqualsWithoutDiactriticsAsync(string search)
        {
            return Run(conn => conn.Query<GlobalIndex>("SELECT Word, Id FROM [GlobalIndex] WHERE WordA = ? ORDER BY Word LIMIT 15", search));
        }

        public Task<List<GlobalIndex>> GetDidYouMeanAsync(string word)
        {
            var like = Escape(word) + "%";
            return Run(conn => conn.Query<GlobalIndex>("SELECT Word, Id FROM [GlobalIndex] WHERE Word LIKE ? ESCAPE '\\' ORDER BY length(Word) LIMIT 20", like));
        }

        /// <summary>
        /// Words starting with, ending with or containing the text, or matching its * and ? wildcards
        /// (a wildcard search without either is a prefix search).
        /// </summary>
        public Task<List<GlobalIndex>> GetWordsAsync(PageInfo page)
        {
            string word = Escape(page.Word);
            switch (page.SearchMode)
            {
                case SearchMode.StartWith:
                    word += "%";
                    break;
                case SearchMode.EndWith:
                    word = "%" + word;
                    break;
                case SearchMode.Contain:
                    word = "%" + word + "%";
                    break;
                case SearchMode.Wildcard:
                    word = word.IndexOf('*') == -1 && word.IndexOf('?') == -1 ? word + "%" : word.Replace("*", "%").Replace("?", "_");
                    break;
            }
            return Run(conn => conn.Query<GlobalIndex>("SELECT Word, Id FROM [GlobalIndex] WHERE Word LIKE ? ESCAPE '\\' ORDER BY Word LIMIT 1000", word));
        }

        /// <summary>
        /// The entry id of the word, or -1 when it is absent.
        /// </summary>
        public Task<int> GetWordIndexAsync(string word, bool noDiacritics = false)
        {
            var sql = "SELECT Id FROM [GlobalIndex] WHERE " + (noDiacritics ? "WordA" : "Word") + " = ? LIMIT 1";
            return Run(conn => conn.ExecuteScalar<int?>(sql, word) ?? -1);
        }

        /// <summary>
        /// The word of an entry id, its head word first; null when no word has that id.
        /// </summary>
        public Task<string> GetWordByIndexAsync(int index)
        {
            return Run(conn => conn.ExecuteScalar<string>("SELECT Word FROM [GlobalIndex] WHERE Id = ? ORDER BY IsHeadWord DESC LIMIT 1", index));
        }

        /// <summary>
        /// For links joined by "|##|", "1" or "0" for each, comma-joined in link order: whether its
        /// word is in the dictionary.
        /// </summary>
        public Task<string> GetCheckedLinksResultAsync(string linksString, CancellationToken ct)
        {
            string[] words = linksString.Split(new[] { "|##|" }, StringSplitOptions.None).Select(Utility.GetWordFromUrl).ToArray();
            var counts = string.Join(" UNION ALL ", words.Select(w => "SELECT COUNT(*) AS Cnt FROM [GlobalIndex] WHERE Word = ?"));
            return Run(conn => conn.ExecuteScalar<string>("SELECT GROUP_CONCAT(Cnt) FROM ( " + counts + " )", words), ct);
        }

        /// <summary>
        /// Entry ids start at 1: id n is item (n - 1) % 64 of Word row (n - 1) / 64 + 1.
        /// </summary>
        private string GetContentByIndex(SQLite.Net.SQLiteConnection conn, int index)
        {
            if (index < 1)
                return "";

            try
            {
                var pack = conn.Query<Word>("SELECT Txt FROM [Word] WHERE rowid = ? LIMIT 1", (index - 1) / RecordsInPack + 1).FirstOrDefault();
                if (pack == null)
                    return "";

                string[] entries = Compressor.DecompressString(Cryptor.DecryptAes(Convert.FromBase64String(pack.Txt), Passw, Salt)).Split('\t');
                int position = (index - 1) % RecordsInPack;
                if (position < entries.Length)
                    return entries[position];

                Logger.Error("Error getting offline page content", "words.Length <= offset");
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error GetContentByIndex");
            }
            return "";
        }

        private static string Escape(string word)
        {
            return word.Replace("\\", "\\\\").Replace("%", "\\%").Replace("_", "\\_");
        }
    }
}
