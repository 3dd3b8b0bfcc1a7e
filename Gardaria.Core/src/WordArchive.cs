/*
 * Loads and caches an offline word archive for one language at a time, both in memory and in
 * Infrastructure.Storage. LoadLevels checks the memory copy, then the depth and age of the stored
 * copy, and otherwise fetches a fresh archive from WordHubGaming. LoadArchive refills memory from
 * storage. Levels are 1-based, and the first string of each entry is its word.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gardaria.Commons.Storage;
using Gardaria.Games.WordHub.Connect.Connect;
using Gardaria.WordHub;
using TinyIoC;

namespace Gardaria.Core
{
    public class WordArchive
    {
        /// <summary>
        /// Indexed by level, then by entry; it is meaningful only for _lang and is null when
        /// nothing is loaded.
        /// </summary>
        private string[][][] _archive;
        private string _lang;

        public async Task<SeedWord> GetOfflineWord(string lang, int currentLevel, int currentPosition)
        {
            // -1 means no remainder is stored. The position becomes the larger of the remainder
            // and the request, capped at 50: remainder 12 with position 5 gives 12, and position
            // 70 gives 50.
            var remains = Infrastructure.Storage.GetInt("OfflineWords_WordRemains", -1);
            currentPosition = Math.Min(Math.Max(remains, currentPosition), 50);

            SeedWord seedWord = null;

            if (await LoadLevels(lang, currentLevel))
            {
                await LoadArchive(lang);
                // currentLevel is 1-based, and currentPosition must index an existing entry of
                // that level.
                if (_archive != null && _archive.Length >= currentLevel && _archive[currentLevel - 1].Length > currentPosition)
                {
                    seedWord = SeedWord.Create(_archive[currentLevel - 1][currentPosition]);
                }
            }

            // These keys are removed whether or not a word was found.
            Infrastructure.Storage.Delete("OfflineWords");
            Infrastructure.Storage.Delete("OfflineWords_WordRemains");
            Infrastructure.Storage.Delete("OfflineWords_LoadedLevel");

            return seedWord;
        }

        public async Task<bool> LoadLevels(string lang, int level)
        {
            // A memory hit needs the same language and more levels than requested: level 3 needs
            // at least 4.
            if (_archive != null && _lang == lang && _archive.Length > level)
            {
                return true;
            }

            _archive = null;
            _lang = null;
            // Storage is enough if it holds at least level levels and was updated within five
            // days; memory stays cleared until LoadArchive reads it.
            if (LevelsLoaded(lang) >= level && LastUpdate(lang) >= DateTime.UtcNow.AddDays(-5))
            {
                return true;
            }

            var archive = await TinyIoCContainer.Current.Resolve<WordHubGaming>().GetOfflineWords(lang);
            if (archive != null)
            {
                await Infrastructure.Storage.PutAsync(StorageKeys.OfflineArchive(lang), archive);
                Infrastructure.Storage.PutInt(StorageKeys.OfflineAvailableLevel(lang), archive.Length);
                Infrastructure.Storage.PutDateTime(StorageKeys.LastArchiveUpdate(lang), DateTime.UtcNow);
                _archive = archive;
                _lang = lang;
            }
            return archive != null;
        }

        public async Task<SeedWord> CheckSeedWord(SeedWord seedWord, string lang)
        {
            if (seedWord != null && !seedWord.HasAnswers)
            {
                seedWord.Answers = await TinyIoCContainer.Current.Resolve<WordHubGaming>().GetAnswers(lang, seedWord.Word);
            }
            return seedWord;
        }

        public async Task<int> GetTotalWords(string lang, int level, int position)
        {
            if (position == 0)
                return 0;

            await LoadArchive(lang);
            if (_archive == null || _archive.Length < level)
                return 0;

            // Sums the string counts over the first position entries of the level: lengths 3, 2
            // and 4 with position 2 give 5.
            return _archive[level - 1].Take(position).Sum(x => x.Length);
        }

        public async Task<int?> GetLevelForWord(string lang, string word)
        {
            if (string.IsNullOrWhiteSpace(word))
                return null;

            await LoadArchive(lang);
            if (_archive == null)
                return null;

            for (int i = 0; i < _archive.Length; i++)
            {
                // Compares each entry's first string without regard to case and returns the first
                // 1-based level that contains the word.
                if (_archive[i].Any(entry => word.Equals(entry[0], StringComparison.OrdinalIgnoreCase)))
                    return i + 1;
            }

            return null;
        }

        private int LevelsLoaded(string lang)
        {
            return Infrastructure.Storage.GetInt(StorageKeys.OfflineAvailableLevel(lang), 0);
        }

        private DateTime LastUpdate(string lang)
        {
            return Infrastructure.Storage.GetDateTime(StorageKeys.LastArchiveUpdate(lang), DateTime.MinValue);
        }

        private async Task LoadArchive(string lang)
        {
            // Switching language drops the memory copy, so the archive is reread from that
            // language's storage key.
            if (_lang != lang)
                _archive = null;

            _archive = _archive ?? await Infrastructure.Storage.GetAsync<string[][][]>(StorageKeys.OfflineArchive(lang));
            _lang = lang;
        }
    }
}
