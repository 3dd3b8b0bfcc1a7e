/*
 * Extends the game list reply with a rounds count, a saved game and the WordHub friends, read from
 * the RoundsCnt, SavedGame and Friends keys.
 */
using Gardaria.Connect.Responses;
using Gardaria.Games.WordHub.Connect.WordHub.Responses;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public class GameInfosWithStat : GameInfos
    {
        [JsonProperty("RoundsCnt")]
        public int RoundsCount { get; set; }

        [JsonProperty("SavedGame")] 
        public SavedGame SavedGame { get; set; }

        [JsonProperty("Friends")]
        public WordHubFriends Friends { get; set; }
    }
}
