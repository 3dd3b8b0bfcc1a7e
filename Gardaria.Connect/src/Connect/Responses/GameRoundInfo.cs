/*
 * Pairs the player's and the opponent's results for one round with its seed word. Each result
 * arrives as a JSON document inside a string and is parsed by RawJsonConverter.
 */
using System.Diagnostics;
using Gardaria.Games.WordHub;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    [DebuggerDisplay("MyResult = {MyResult}, OpponentResult = {OpponentResult}")]
    public class GameRoundInfo
    {
        [JsonProperty("MyResult")]
        [JsonConverter(typeof(RawJsonConverter))]
        public RoundResult MyResult { get; set; }

        [JsonProperty("OpponentResult")]
        [JsonConverter(typeof(RawJsonConverter))]
        public RoundResult OpponentResult { get; set; }

        public Gardaria.WordHub.SeedWord SeedWord { get; set; }
    }
}
