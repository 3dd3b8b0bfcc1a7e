using Gardaria.Connect.Responses;
using JsonResponse = Newtonsoft.Json.JsonPropertyAttribute;

namespace Gardaria.Games.WordHub.Connect.Responses
{
    /// <summary>
    /// Server reply for a started round: the game state plus the seed word list.
    /// </summary>
    public class WordHubRound : Response
    {
        [JsonResponse("game")]
        public GameInfo GameInfo { get; set; }

        [JsonResponse("seed")]
        public string[] Seed { get; set; }
    }
}
