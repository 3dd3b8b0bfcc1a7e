/*
 * A server message with optional share text and link, read from Id, Msg, ShMsg and ShURL; the Id
 * is kept as a string.
 */
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public sealed class Notification
    {
        [JsonProperty("Id")]
        public string ID { get; set; }

        [JsonProperty("Msg")]
        public string Message { get; set; }

        [JsonProperty("ShMsg")]
        public string ShareMessage { get; set; }

        [JsonProperty("ShURL")]
        public string ShareUrl { get; set; }
    }
}
