/*
 * Player game statistics read from JSON. Every key uses NullValueHandling.Ignore, so a JSON null
 * leaves the property at its default instead of failing on a non-nullable int. PlayerInfo.Update
 * swaps in a whole Statistics object and never merges individual fields.
 */
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public class Statistics
    {
        [JsonProperty("highestGameWordCount", NullValueHandling = NullValueHandling.Ignore)]
        public int HighestGameWordCount { get; set; }
        [JsonProperty("highestRoundWordCount", NullValueHandling = NullValueHandling.Ignore)]
        public int HighestRoundWordCount { get; set; }
        /// <summary>
        /// Maps the key numWordsLookedUpInTFD, whose casing differs from the property name.
        /// </summary>
        [JsonProperty("numWordsLookedUpInTFD", NullValueHandling = NullValueHandling.Ignore)]
        public int NumWordsLookedUpInTfd { get; set; }
        [JsonProperty("highestGameScore", NullValueHandling = NullValueHandling.Ignore)]
        public int HighestGameScore { get; set; }
        [JsonProperty("numSeedwordsFound", NullValueHandling = NullValueHandling.Ignore)]
        public int NumSeedwordsFound { get; set; }
        [JsonProperty("numGames", NullValueHandling = NullValueHandling.Ignore)]
        public int NumGames { get; set; }
        [JsonProperty("numWins", NullValueHandling = NullValueHandling.Ignore)]
        public int NumWins { get; set; }
        [JsonProperty("highestRoundScore", NullValueHandling = NullValueHandling.Ignore)]
        public int HighestRoundScore { get; set; }
        /// <summary>
        /// Read into the Achievements flags enum, so a numeric value of 3 sets both WinGame and
        /// FindSeedWord.
        /// </summary>
        [JsonProperty("achievements", NullValueHandling = NullValueHandling.Ignore)]
        public Achievements Achievements { get; set; }
    }
}
