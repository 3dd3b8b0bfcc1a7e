/*
 * Share text and link for a game, read from ShMsg and ShURL, alongside the inherited error fields.
 */
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public sealed class GameSharing : Response
    {
        [JsonProperty("ShMsg")]
        public string Message { get; set; }

        [JsonProperty("ShURL")]
        public string Url { get; set; }
    }
}
