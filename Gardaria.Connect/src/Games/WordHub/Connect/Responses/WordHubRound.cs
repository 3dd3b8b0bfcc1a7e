/*
 * Response holding a game's state and its seed words, read from the "game" and "seed" JSON fields.
 */
using Gardaria.Connect.Responses;
using Newtonsoft.Json;

namespace Gardaria.Games.WordHub.Connect.Responses
{
    public class WordHubRound : Response
    {
        [JsonProperty("game")]
        public GameInfo GameInfo { get; set; }

        [JsonProperty("seed")]
        public string[] Seed { get; set; }
    }
}
