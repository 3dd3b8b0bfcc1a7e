// Builds MobiDic's sample offline dictionary from a text file, in the format the app's DbContext reads:
// GlobalIndex(Word, Id, IsHeadWord, HeadWord, WordA) maps each word (WordA: lower case, no diacritics) to its
// entry id; Word(Txt) row n holds entries 64(n-1)+1..64n joined by tabs, GZip-compressed, AES-encrypted, Base64.
// usage (from the repository root): dotnet run --project tests/DictBuilder [tests/DictBuilder/dict.txt] [Gardaria.MobiDic.Droid/Assets/Dict.db3]
// With "book" first it builds MobileBook's sample book instead (see Book below):
//   dotnet run --project tests/DictBuilder book [tests/DictBuilder/book.txt] [Gardaria.MobileBook.Droid/Resources/drawable/dict.db3]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Gardaria.Crypting;

namespace DictBuilder
{
    public static class Program
    {
        const string Password = "DB_PASSWORD_PLACEHOLDER";
        const int RecordsInPack = 64;

        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "book")
                return Book(args.Skip(1).ToArray());
            var source = args.Length > 0 ? args[0] : "tests/DictBuilder/dict.txt";
            var target = args.Length > 1 ? args[1] : "Gardaria.MobiDic.Droid/Assets/Dict.db3";
            var entries = File.ReadAllLines(source).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split('|', 3)).ToList();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
            File.Delete(target);
            using (var db = new SQLite.SQLiteConnection(target))
            {
                db.Execute("CREATE TABLE GlobalIndex (Word TEXT PRIMARY KEY COLLATE NOCASE, Id INTEGER, IsHeadWord INTEGER, HeadWord TEXT, WordA TEXT)");
                db.Execute("CREATE INDEX GlobalIndexWordA ON GlobalIndex (WordA)");
                db.Execute("CREATE TABLE Word (Txt TEXT)");
                db.RunInTransaction(() =>
                {
                    for (int i = 0; i < entries.Count; i++)
                    {
                        var head = entries[i][0].Trim();
                        var forms = entries[i][1].Split(',').Select(f => f.Trim()).Where(f => f.Length > 0);
                        foreach (var word in new[] { head }.Concat(forms))
                            db.Execute("INSERT INTO GlobalIndex VALUES (?, ?, ?, ?, ?)", word, i + 1, word == head ? 1 : 0, head, Plain(word));
                    }
                    for (int n = 0; n * RecordsInPack < entries.Count; n++)
                    {
                        var pack = string.Join("\t", entries.Skip(n * RecordsInPack).Take(RecordsInPack).Select(e => e[2].Trim()));
                        var txt = Convert.ToBase64String(Cryptor.EncryptAes(Compressor.CompressString(pack), Password, new byte[32]));
                        db.Execute("INSERT INTO Word (rowid, Txt) VALUES (?, ?)", n + 1, txt);
                    }
                });
            }
            Console.WriteLine("wrote " + target + ": " + entries.Count + " entries");
            return 0;
        }

        // MobileBook's format: GlobalIndex(Word, Id, Url, ArticleId, NextArticleId, PrevArticleId, ArticleNumber,
        // QuizQuestionsTotal, HeadwordArticleId, WordA): line n of the source is article n (Id, ArticleId and
        // ArticleNumber n: the contents is 1, as the app numbers it); other names point at their article
        // (HeadwordArticleId); Word(Txt) row n holds articles 4(n-1)+1..4n, packed as MobiDic's.
        static int Book(string[] args)
        {
            var source = args.Length > 0 ? args[0] : "tests/DictBuilder/book.txt";
            var target = args.Length > 1 ? args[1] : "Gardaria.MobileBook.Droid/Resources/drawable/dict.db3";
            var articles = File.ReadAllLines(source).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split('|', 3).Select(f => f.Trim()).ToArray()).ToList();
            File.Delete(target);
            using (var db = new SQLite.SQLiteConnection(target))
            {
                db.Execute("CREATE TABLE GlobalIndex (Word TEXT PRIMARY KEY COLLATE NOCASE, Id INTEGER, Url TEXT, ArticleId INTEGER, " +
                    "NextArticleId INTEGER NULL, PrevArticleId INTEGER NULL, ArticleNumber INTEGER, QuizQuestionsTotal INTEGER, " +
                    "HeadwordArticleId INTEGER, WordA TEXT)");
                db.Execute("CREATE INDEX GlobalIndexWordA ON GlobalIndex (WordA)");
                db.Execute("CREATE TABLE Word (Txt TEXT)");
                db.RunInTransaction(() =>
                {
                    for (int i = 0, id = 1; i < articles.Count; i++, id++)
                    {
                        var a = articles[i];
                        var quiz = a[2].Split("#$#$#");
                        int questions = quiz.Length > 1 ? quiz[1].Split("@@@@", StringSplitOptions.RemoveEmptyEntries).Length : 0;
                        object prev = id > 1 ? id - 1 : null, next = id < articles.Count ? id + 1 : null;
                        const string insert = "INSERT INTO GlobalIndex VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                        db.Execute(insert, a[0], id, a[0], id, next, prev, id, questions, 0, Plain(a[0]));
                        foreach (var name in a[1].Split(',').Select(f => f.Trim()).Where(f => f.Length > 0))
                            db.Execute(insert, name, id, a[0], id, next, prev, id, 0, id, Plain(name));
                    }
                    for (int n = 0; n * 4 < articles.Count; n++)
                    {
                        var pack = string.Join("\t", articles.Skip(n * 4).Take(4).Select(a => a[2]));
                        var txt = Convert.ToBase64String(Cryptor.EncryptAes(Compressor.CompressString(pack), Password, new byte[32]));
                        db.Execute("INSERT INTO Word (rowid, Txt) VALUES (?, ?)", n + 1, txt);
                    }
                });
            }
            Console.WriteLine("wrote " + target + ": " + (articles.Count - 1) + " articles and the contents");
            return 0;
        }

        // The word in lower case without diacritics (accents, Arabic short vowels).
        static string Plain(string word)
        {
            var sb = new StringBuilder();
            foreach (var c in word.Normalize(NormalizationForm.FormD))
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            return sb.ToString().Normalize(NormalizationForm.FormC).ToLowerInvariant();
        }
    }
}
