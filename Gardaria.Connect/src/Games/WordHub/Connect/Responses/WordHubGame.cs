using Gardaria.Connect.Responses;
using JsonResponse = Newtonsoft.Json.JsonPropertyAttribute;

namespace Gardaria.Games.WordHub.Connect.Responses
{
    /// <summary>
    /// Adds the current player's info to a round reply.
    /// </summary>
    public class WordHubGame : WordHubRound
    {
        [JsonResponse("player")]
        public MyPlayerInfo Player { get; set; }
    }
}
