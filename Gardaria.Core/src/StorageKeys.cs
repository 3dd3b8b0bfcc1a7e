/*
 * Central names for the keys used with Infrastructure.Storage. Some are fixed strings, and others
 * are built from a language, an anonymous flag or an id, so each language and login state gets its
 * own value.
 */
namespace Gardaria.Core
{
    public static class StorageKeys
    {
        /// <summary>
        /// This is a format string. The player id fills {0}, for example "UncommittedCoins[42]".
        /// </summary>
        public static readonly string UncommittedCoins = "UncommittedCoins[{0}]";
        public static readonly string AnonymousCoins = "Anonymous_Coins";
        public static readonly string OldCurrentPlayer = "CurrentPlayer";
        public static readonly string CurrentPlayer = "MyPlayerInfo";
        public static readonly string Version = "Version";
        public static readonly string ApplicationSettings = "ApplicationSettings";
        public static readonly string LastRegTrial = "LastRegTrial";
        public static readonly string LastCoinsCommit = "LastCoinsCommit";
        /// <summary>
        /// Anonymous gives "CurrentLanguage_NR", and registered gives "CurrentLanguage_R".
        /// </summary>
        public static string CurrentLanguage(bool anon) => $"CurrentLanguage_{(anon ? "NR" : "R")}";
        public static readonly string AnonymousLanguage = "Anonymous_Language";
        public static string OfflineAvailableLevel(string lang) => "OfflineAvailableLevel_" + lang;
        public static string LastArchiveUpdate(string lang) => "OfflineLastArchiveUpdate_" + lang;
        public static string OfflineArchive(string lang) => "OfflineArchive_" + lang;
        /// <summary>
        /// For example, "fr" for a registered player gives "LanguageSpecific_R[fr]".
        /// </summary>
        public static string LanguageSpecific(string lang, bool anon) => $"LanguageSpecific_{(anon ? "NR" : "R")}[{lang}]";
        /// <summary>
        /// English or a blank language gets no suffix, so "en" gives "roundResult" and "de" gives
        /// "roundResultde". The two keys below follow the same rule.
        /// </summary>
        public static string RoundResult(string lang) => "roundResult" + (string.IsNullOrWhiteSpace(lang) || lang == "en" ? "" : lang);
        public static string SeedWord(string lang) => "seedWord" + (string.IsNullOrWhiteSpace(lang) || lang == "en" ? "" : lang);
        public static string SavedGames(string lang) => "SavedGame" + (string.IsNullOrWhiteSpace(lang) || lang == "en" ? "" : lang);
        public static string TransactionId(string transactionIdentifier) => "InAppPurchaseTransaction:" + transactionIdentifier;
    }
}
