/*
 * Round response that also carries the current player's details from the "player" JSON field.
 */
using Gardaria.Connect.Responses;
using Newtonsoft.Json;

namespace Gardaria.Games.WordHub.Connect.Responses
{
    public class WordHubGame : WordHubRound
    {
        [JsonProperty("player")]
        public MyPlayerInfo Player { get; set; }
    }
}
