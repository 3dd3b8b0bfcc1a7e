// Builds MobiDic's sample offline dictionary from a text file, in the format the app's DbContext reads:
// GlobalIndex(Word, Id, IsHeadWord, HeadWord, WordA) maps each word (WordA: lower case, no diacritics) to its
// entry id; Word(Txt) row n holds entries 64(n-1)+1..64n joined by tabs, GZip-compressed, AES-encrypted, Base64.
// usage (from the repository root): dotnet run --project tests/DictBuilder [tests/DictBuilder/dict.txt] [004_Gardaria/Assets/Dict.db3]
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
            var source = args.Length > 0 ? args[0] : "tests/DictBuilder/dict.txt";
            var target = args.Length > 1 ? args[1] : "004_Gardaria/Assets/Dict.db3";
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
