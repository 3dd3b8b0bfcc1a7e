using Gardaria.Connect.Responses;
using JsonResponse = Newtonsoft.Json.JsonPropertyAttribute;


namespace Gardaria.Games.WordHub.Connect.WordHub.Responses
{
    /// <summary>
    /// An unfinished offline round saved on the server, used to resume play.
    /// </summary>
    public class WordHubLastRound : Response
    {
        [JsonResponse("seed")]
        public string Seed { get; set; }

        [JsonResponse("wordsTotal")]
        public int WordsTotal { get; set; }

        /// <summary>
        /// Words the player had already found when the round was left.
        /// </summary>
        [JsonResponse("wordsFound")]
        public string[] WordsFound { get; set; }

        [JsonResponse("lang")]
        public string Lang { get; set; }
    }
}
