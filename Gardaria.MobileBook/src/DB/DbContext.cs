/*
 * Opens connections from a platform SQLite provider and answers dictionary queries, mostly as
 * tasks that run the SQL on a worker thread while holding one instance lock. Word and pattern
 * lookups read the GlobalIndex table. Article text is stored in packs of several entries, each
 * encrypted, compressed and Base64-encoded in the Word table. GetContentByIndex turns a global Id
 * into a pack row and a slot in that pack. GetContentByWordAsync links these pieces: it finds an
 * index row, follows it to its headword entry when needed, and fills in HTML or acronyms. Headword
 * rows are cached lazily in WordsIndex, and the quiz list built from them is cached in a static
 * field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gardaria.Commons.Log;
using Gardaria.Crypting;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Utils;
using Word = Gardaria.MobileBook.DataModels.Word;
using Xamarin.Forms;

namespace Gardaria.MobileBook.DB
{
    /// <summary>
    /// Each instance needs Utility.UseDatabase to be true when it is built. Every query it runs is
    /// serialized through its own _dbLock.
    /// </summary>
    public class DbContext
    {
        /// <summary>
        /// Sqlite object.
        /// </summary>
        private ISqLite _provider;

        /// <summary>
        /// Implementation of gethering data from database.
        /// </summary>
        public DbContext()
        {
            if (Utility.UseDatabase)
            {
                // The ISqLite implementation comes from the Xamarin.Forms DependencyService, so
                // each platform project supplies its own connection factory.
                _provider = DependencyService.Get<ISqLite>();
            }
            else
            {
                throw new InvalidOperationException("Database can not be used in this build!");
            }
        }

        /// <summary>
        /// This method returns a ContentInfo object following the required page source for the current database and word/index
        /// </summary>
        /// <param name="page">PageInfo</param>
        /// <returns>ContentInfo.</returns>
        public async Task<ContentInfo> GetContentByWordAsync(PageInfo page)
        {
            // The lookup matches the Word column first. Only when that finds nothing is it
            // repeated against WordA.
            List<ContentInfo> contentInfos = await GetGlobalIndexByWordAsync(page);
            if (contentInfos.Count == 0) contentInfos = await GetGlobalIndexByWordAsync(page, true);

            // Both lookups use LIMIT 1, so the list holds either nothing or one row.
            if (contentInfos.Count == 0)
                return null;

            ContentInfo contentInfo = contentInfos.First();

            // A positive HeadwordArticleId means this row points to another article. Id, Word and
            // HeadWord are then replaced with that headword entry's values, so the content is
            // loaded from the headword's slot.
            if (contentInfo.HeadwordArticleId > 0)
            {
                GlobalIndex globalIndexById = await GetGlobalIndexByArticleIdAsync(contentInfo.HeadwordArticleId);

                // If the article id is not among the cached headword rows, the whole lookup gives
                // null rather than showing the referring row's own content.
                if (globalIndexById == null)
                    return null;

                contentInfo.Id = globalIndexById.Id;
                contentInfo.Word = globalIndexById.Word;
                contentInfo.HeadWord = globalIndexById.Word;
            }

            // GetContentByIndex returns an empty string for an Id below 1, for a failed read or
            // for a slot past the end of its pack. All of these end as null here.
            string html = GetContentByIndex(contentInfo.Id);

            if (string.IsNullOrEmpty(html))
                return null;

            // Acronym builds keep the unpacked list, and other builds keep the raw HTML. Only one
            // of Acronyms and Html is filled.
            if (Utility.IsAcronyms())
            {
                contentInfo.Acronyms = GetAcronymsFromPackedString(html);
            }
            else
            {
                contentInfo.Html = html;
            }

            return contentInfo;
        }

        /// <summary>
        /// Converts packed string to list of acronyms.
        /// </summary>
        /// <param name="packedString">Packed string with acronyms.</param>
        /// <returns>List of acronyms.</returns>
        public List<Acronym> GetAcronymsFromPackedString(string packedString)
        {
            List<Acronym> acronyms = new List<Acronym>();

            // Records are separated by "@#@" and the fields inside a record by "|#|". Each record
            // must have at least four fields; otherwise indexing data[3] throws.
            foreach (string s in packedString.Split(new[] { "@#@" }, StringSplitOptions.None))
            {
                string[] data = s.Split(new[] { "|#|" }, StringSplitOptions.None);
                acronyms.Add(new Acronym
                {
                    Abbreviation = data[0],
                    Word = data[1],
                    Description = data[2],
                    Category = data[3].StrToIntDef(0)
                });
            }

            return acronyms;
        }

        private const string Passw = "DB_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Max records in compressed database package.
        /// </summary>
        private int RecordsInPack
        {
            // This is the number of entries in one encrypted pack: 256 for acronym builds, 4 for
            // book builds and 64 for the rest. GetContentByIndex must use the same value the data
            // was packed with, or it reads the wrong slot.
            get { return Utility.IsAcronyms() ? 256 : (Utility.IsBook() ? 4 : 64); }
        }

        /// <summary>
        /// Passed with Passw to Cryptor.DecryptAes for every pack.
        /// </summary>
        private byte[] Salt = new byte[32];

        /// <summary>
        /// Gets suggestions according to current Search for autocomplete.
        /// </summary>
        /// <returns>List of suggestions. Limit is 15 elements</returns>
        public Task<List<GlobalIndex>> GetSuggestionsAsync(string search, CancellationToken ct)
        {
            return Task.Factory.StartNew(() =>
            {
                // Cancellation is checked before connecting, after connecting and again after the
                // lock is taken. A request that went stale while queued behind other queries then
                // returns null without running.
                if (ct.IsCancellationRequested)
                    return null;

                try
                {
                    // Results are sorted by Word only once the prefix is longer than two
                    // characters. Shorter prefixes return the first 15 matches in the order the
                    // table yields them.
                    bool orederAsc = search.Length > 2;
                    using (var conn = _provider.GetConnection())
                    {
                        if (ct.IsCancellationRequested)
                            return null;

                        lock (_dbLock)
                        {
                            if (ct.IsCancellationRequested)
                                return null;

                            return conn.Query<GlobalIndex>("SELECT * FROM [GlobalIndex] WHERE Word like ? " + (orederAsc ? " ORDER BY Word " : "") + " LIMIT 15", search + "%");
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogDebugEvent("Error getting suggestions:", e.Message);
                    // The exception is logged and then rethrown, so the returned task ends
                    // faulted.
                    throw e;
                }
            }, ct);
        }

        public Task<List<GlobalIndex>> GetWordsEqualsWithoutDiactriticsAsync(string search)
        {
            return Task.Factory.StartNew(() =>
            {
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        // WordA is compared for exact equality, with the matches sorted by Word
                        // and capped at 15.
                        return conn.Query<GlobalIndex>("SELECT * FROM [GlobalIndex] WHERE WordA = ? ORDER BY Word LIMIT 15", search);
                    }
                }
            });
        }

        public Task<List<GlobalIndex>> GetDidYouMeanAsync(string word)
        {
            return Task.Factory.StartNew(() =>
            {
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        //escape wildcard characters from the word
                        var esc = word.Replace("%", "\\%").Replace("_", "\\_") + "%"; //% matches zero or more characters, _ matches exactly one character

                        // Sorting by length puts the shortest completions first. For example,
                        // "hous" lists "house" before "household".
                        return conn.Query<GlobalIndex>("SELECT * FROM [GlobalIndex] WHERE Word LIKE ? ESCAPE '\\' ORDER BY length(Word) LIMIT 20", esc);
                    }
                }
            });
        }

        /// <summary>
        /// Gets the words.
        /// </summary>
        /// <param name="page">The page.</param>
        /// <returns>Task&lt;List&lt;GlobalIndex&gt;&gt;.</returns>
        public Task<List<GlobalIndex>> GetWordsAsync(PageInfo page)
        {
            return Task.Factory.StartNew(() =>
            {
                // User-typed "%" and "_" are escaped first, so the only live wildcards are the
                // ones added by the switch below.
                string word = page.Word.Replace("%", "\\%").Replace("_", "\\_");
                switch (page.SearchMode)
                {
                    case SearchMode.StartWith:
                        word += "%"; //% matches zero or more characters
                        break;
                    case SearchMode.EndWith:
                        word = "%" + word;
                        break;
                    case SearchMode.Contain:
                        word = "%" + word + "%";
                        break;
                    // Without "*" or "?" a wildcard search acts as a prefix search. Otherwise "*"
                    // becomes "%" and "?" becomes "_", so "c?t*" becomes "c_t%".
                    case SearchMode.Wildcard:
                        if (word.IndexOf("*") == -1 && word.IndexOf("?") == -1)
                        {
                            word += "%";
                        }
                        else
                        {
                            //_ matches exactly one character
                            word = word.Replace("*", "%").Replace("?", "_");
                        }
                        // Any other SearchMode leaves the escaped word with no wildcard, and LIKE
                        // then needs the whole word to match.
                        break;
                }
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        return conn.Query<GlobalIndex>("SELECT * FROM [GlobalIndex] WHERE Word LIKE ? ESCAPE '\\' ORDER BY Word LIMIT 1000", word);
                    }
                }
            });
        }

        /// <summary>
        /// Returns the list of data containing all the properties for the word
        /// </summary>
        /// <returns></returns>
        public Task<List<ContentInfo>> GetGlobalIndexByWordAsync(PageInfo page, bool isUnicode = false)
        {
            return Task.Factory.StartNew(() =>
            {
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        // HeadWord is aliased from Word so the ContentInfo starts out with both
                        // set. GetContentByWordAsync overwrites them when it follows a headword
                        // link.
                        var sql = "SELECT Word, Id, Word As HeadWord, Url, ArticleId, NextArticleId, PrevArticleId, ArticleNumber, HeadwordArticleId FROM [GlobalIndex] gi WHERE " + (isUnicode ? "WordA" : "Word") + " = ? LIMIT 1";
                        return conn.Query<ContentInfo>(sql, page.Word);
                    }
                }
            });
        }

        public Task<int> GetWordIndexAsync(string word, bool isUnicode = false)
        {
            return Task.Factory.StartNew(() =>
            {
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        var sql = "SELECT Id FROM [GlobalIndex] WHERE " + (isUnicode ? "WordA" : "Word") + " = ? LIMIT 1";
                        var res = conn.ExecuteScalar<int?>(sql, word);
                        // When no row matches, the scalar has no value and the method returns -1
                        // instead of an Id.
                        return !res.HasValue ? -1 : res.Value;
                    }
                }
            });
        }

        public Task<GlobalIndex> GetGlobalIndexAsync(string word, bool isUnicode = false)
        {
            return Task.Factory.StartNew(() =>
            {
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        var sql = "SELECT * FROM [GlobalIndex] WHERE " + (isUnicode ? "WordA" : "Word") + " = ? LIMIT 1";
                        var res = conn.Query<GlobalIndex>(sql, word);
                        // Returns the first matching row, or null when the query finds none.
                        return res == null || res.Count < 1 ? null : res[0];
                    }
                }
            });
        }

        /// <summary>
        /// Gets the content by index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>System.String.</returns>
        private string GetContentByIndex(int index)
        {
            if (index < 1)
                return "";

            string result = "";
            try
            {
                int rowInDb = -1;
                int wordPosInPack = -1;

                // Ids count from 1, and each database row holds RecordsInPack entries. With 64 per
                // pack, Id 128 gives a ratio of exactly 2.0, so it is row 2, slot 63 (the last
                // one). Id 130 gives 2.03…, which rounds up to row 3, slot 130 % 64 - 1 = 1.
                if (index >= RecordsInPack)
                {
                    double globalIdByRecordsRatio = (double)index / RecordsInPack;
                    if (globalIdByRecordsRatio % 1 == 0)
                    {
                        rowInDb = (int)globalIdByRecordsRatio;
                        wordPosInPack = RecordsInPack - 1;
                    }
                    else
                    {
                        rowInDb = (int)Math.Ceiling(globalIdByRecordsRatio);
                        wordPosInPack = index % RecordsInPack - 1;
                    }
                }
                else
                {
                    // Ids below one pack's size are all in row 1. Id 5 with 64 per pack is slot 4.
                    rowInDb = 1;
                    wordPosInPack = index - 1;
                }

                string pack;
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        // The pack row is fetched by rowid, so packs must be stored in rowid order
                        // starting at 1. First() throws if the row is missing, and the catch below
                        // then logs it.
                        pack = conn.Query<Word>("SELECT Txt FROM [Word] WHERE rowid = ? LIMIT 1", rowInDb).First().Txt;
                    }
                }

                // The pack is Base64-decoded, then AES-decrypted, then decompressed. The entries
                // inside it are separated by tabs.
                string[] words = Compressor.DecompressString(Cryptor.DecryptAes(Convert.FromBase64String(pack), Passw, Salt)).Split(new[] { "\t" }, StringSplitOptions.None);
                if (words.Length <= wordPosInPack)
                {
                    Logger.Error("Error getting offline page content", "words.Length <= offset");
                }
                else
                {
                    result = words[wordPosInPack];
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into an empty result, which callers treat as
                // "no content".
                Logger.Error(e, "Error GetContentByIndex");
            }

            return result;
        }

        public Task<string> GetCheckedLinksResultAsync(string linksString, CancellationToken ct)
        {
            return Task.Factory.StartNew(() =>
            {
                if (ct.IsCancellationRequested)
                    return null;

                // Links are separated by "|##|". Each one becomes a word taken from its URL and
                // gets its own COUNT subquery, so three links produce three UNION ALL branches and
                // three parameters in the words array.
                string[] links = linksString.Split(new[] { "|##|" }, StringSplitOptions.None);
                List<string> selectStatements = new List<string>();
                string[] words = new string[links.Length];

                for (int i = 0; i < links.Length; i++)
                {
                    string word = Utility.GetWordFromUrl(links[i]);

                    words[i] = word;
                    selectStatements.Add("SELECT COUNT(*) AS Cnt FROM [GlobalIndex] WHERE Word = ?");
                }

                string sql = string.Join(" UNION ALL ", selectStatements.ToArray());
                // GROUP_CONCAT joins the per-link counts into one comma-separated string, which is
                // the value returned.
                sql = "SELECT GROUP_CONCAT(Cnt) FROM ( " + sql + " ) ";

                if (ct.IsCancellationRequested)
                    return null;

                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        if (ct.IsCancellationRequested)
                            return null;

                        var result = conn.ExecuteScalar<string>(sql, words);
                        return result;
                    }
                }
            }, ct);
        }

        /// <summary>
        /// Unlike most methods here, this one runs synchronously on the caller's thread. It gives 0
        /// when ExecuteScalar yields no row.
        /// </summary>
        public int GetWordTabsForBusinessDictionary(PageInfo page)
        {
            using (var conn = _provider.GetConnection())
            {
                lock (_dbLock)
                {
                    var result = conn.ExecuteScalar<int>("SELECT Tabs FROM [GlobalIndex] WHERE word = ? LIMIT 1", page.Word);
                    return result;
                }
            }
        }

        public string GetBookContents()
        {
            // The table of contents is just another entry, stored at the index set by
            // AutoBuild.AppConfig.ContentsIndex.
            return GetContentByIndex(AutoBuild.AppConfig.ContentsIndex);
        }

        /// <summary>
        /// A lazy cache of the headword rows (HeadwordArticleId = 0), keyed by ArticleId and loaded
        /// once per instance.
        /// </summary>
        protected Dictionary<int, GlobalIndex> WordsIndex;
        protected void InitWordsIndex()
        {
            if (WordsIndex == null)
            {
                using (var conn = _provider.GetConnection())
                {
                    lock (_dbLock)
                    {
                        var words = conn.Query<GlobalIndex>("SELECT * FROM [GlobalIndex] WHERE HeadwordArticleId = 0");
                        // ToDictionary throws if two headword rows share an ArticleId.
                        WordsIndex = words.ToDictionary(p => p.ArticleId, p => p);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the global index by article.
        /// </summary>
        /// <param name="articleId">The article identifier.</param>
        /// <returns>GlobalIndex.</returns>
        public Task<GlobalIndex> GetGlobalIndexByArticleIdAsync(int articleId)
        {
            return Task.Factory.StartNew(() =>
            {
                // The cache must be loaded before GetGlobalIndexByArticleId is called, because
                // that method reads WordsIndex directly.
                InitWordsIndex();
                return GetGlobalIndexByArticleId(articleId);
            });
        }

        public Task<GlobalIndex> GetGlobalIndexByIndexAsync(int index)
        {
            return Task.Factory.StartNew(() =>
            {
                InitWordsIndex();
                // The dictionary is keyed by ArticleId, not Id, so this is a linear scan. It only
                // finds headword rows.
                var matches = WordsIndex.Where(d => d.Value.Id == index);
                return matches.Any() ? matches.First().Value : null;
            });
        }

        /// <summary>
        /// Gives null for an article id that is not a cached headword.
        /// </summary>
        GlobalIndex GetGlobalIndexByArticleId(int articleId)
        {
            return !WordsIndex.ContainsKey(articleId) ? null : WordsIndex[articleId];
        }

        /// <summary>
        /// Static, so it is built once from the first caller's WordsIndex and shared by every
        /// DbContext.
        /// </summary>
        private static List<ArticleQuiz> ArticleQuizzes;
        public Task<List<ArticleQuiz>> GetArticleQuizzesListAsync()
        {
            return Task.Factory.StartNew(() =>
            {
                if (ArticleQuizzes == null)
                {
                    InitWordsIndex();
                    // Only headwords that have quiz questions are kept, ordered by ArticleNumber.
                    var list = WordsIndex.Values.Where(g => g.QuizQuestionsTotal > 0).OrderBy(g => g.ArticleNumber).Select(v =>
                        new ArticleQuiz
                        {
                            Id = v.Id,
                            Word = v.Word,
                            Url = v.Url,
                            ArticleId = v.ArticleId,
                            ArticleNumber = v.ArticleNumber,
                            PrevArticleId = v.PrevArticleId,
                            NextArticleId = v.NextArticleId,
                            QuizQuestionsTotal = v.QuizQuestionsTotal
                        }).ToList();
                    ArticleQuizzes = new List<ArticleQuiz>();
                    ArticleQuizzes.AddRange(list);
                }

                return ArticleQuizzes;
            });
        }

        /// <summary>
        /// A per-instance lock: it serializes queries made through this DbContext only.
        /// </summary>
        private object _dbLock = new object();
    }
}
