/*
 * Response for the last offline round: its seed word, the number of words in total, the words
 * found so far, and the language.
 */
using Gardaria.Connect.Responses;
using Newtonsoft.Json;


namespace Gardaria.Games.WordHub.Connect.WordHub.Responses
{
    public class WordHubLastRound : Response
    {
        [JsonProperty("seed")]
        public string Seed { get; set; }

        [JsonProperty("wordsTotal")]
        public int WordsTotal { get; set; }

        [JsonProperty("wordsFound")]
        public string[] WordsFound { get; set; }

        [JsonProperty("lang")]
        public string Lang { get; set; }
    }
}
