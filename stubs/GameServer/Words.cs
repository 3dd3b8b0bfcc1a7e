// Stand-in for the WordHub game server's word data: seeds, their answers and the offline levels,
// all computed from the plain word lists shipped in words/<lang>.txt (one lower-case word a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Gardaria.GameServer
{
    public class Words
    {
        public const int LevelCount = 10;
        public const int LevelSize = 51;
        private readonly Dictionary<string, string[]> _lists = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string[]> _roundSeeds = new Dictionary<string, string[]>();
        private readonly Dictionary<string, string[][][]> _levels = new Dictionary<string, string[][][]>();

        public Words(string folder)
        {
            foreach (var file in Directory.GetFiles(folder, "*.txt"))
            {
                var words = File.ReadAllLines(file).Select(w => w.Trim().ToLowerInvariant())
                    .Where(w => w.Length >= 3 && w.All(char.IsLetter)).Distinct().OrderBy(w => w, StringComparer.Ordinal).ToArray();
                _lists[Path.GetFileNameWithoutExtension(file).ToLowerInvariant()] = words;
            }
        }

        public bool Has(string lang) => lang != null && _lists.ContainsKey(lang);

        public int IdOf(string lang, string word) => Array.BinarySearch(_lists[lang], word, StringComparer.Ordinal);

        /// <summary>
        /// The seed first, then every list word made of the seed's letters (each letter used at most
        /// as often as the seed has it), longest first.
        /// </summary>
        public string[] Answers(string lang, string seed)
        {
            seed = seed.ToLowerInvariant();
            var found = _lists[lang].Where(w => w != seed && Fits(w, seed))
                .OrderByDescending(w => w.Length).ThenBy(w => w, StringComparer.Ordinal);
            return new[] { seed }.Concat(found).ToArray();
        }

        private static bool Fits(string word, string seed)
        {
            var letters = seed.ToList();
            return word.Length <= seed.Length && word.All(letters.Remove);
        }

        /// <summary>
        /// A seed for an online round: a word of 6-7 letters with at least 8 answers.
        /// </summary>
        public string RandomSeed(string lang, Random random)
        {
            if (!_roundSeeds.TryGetValue(lang, out var seeds))
            {
                seeds = _lists[lang].Where(w => w.Length >= 6 && w.Length <= 7 && Answers(lang, w).Length >= 8).ToArray();
                if (seeds.Length == 0)
                {
                    seeds = _lists[lang].OrderByDescending(w => w.Length).Take(10).ToArray();
                }
                _roundSeeds[lang] = seeds;
            }
            return seeds[random.Next(seeds.Length)];
        }

        /// <summary>
        /// Levels for offline play: seeds of 5-7 letters with at least 4 answers, easiest (shortest,
        /// fewest answers) first, cut into LevelCount levels of LevelSize entries, each entry the
        /// seed followed by its answers. A level with fewer seeds repeats them to fill its entries.
        /// </summary>
        public string[][][] Levels(string lang)
        {
            if (!_levels.TryGetValue(lang, out var levels))
            {
                var entries = _lists[lang].Where(w => w.Length >= 5 && w.Length <= 7).Select(w => Answers(lang, w))
                    .Where(a => a.Length >= 4).OrderBy(a => a[0].Length).ThenBy(a => a.Length).ToArray();
                levels = new string[LevelCount][][];
                for (int i = 0; i < LevelCount; i++)
                {
                    var part = entries.Skip(entries.Length * i / LevelCount).Take(entries.Length * (i + 1) / LevelCount - entries.Length * i / LevelCount).ToArray();
                    levels[i] = part.Length == 0 ? new string[0][] : Enumerable.Range(0, LevelSize).Select(n => part[n % part.Length]).ToArray();
                }
                _levels[lang] = levels;
            }
            return levels;
        }
    }
}
