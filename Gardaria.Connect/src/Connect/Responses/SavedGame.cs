/*
 * Progress of a saved game read from JSON: a found count out of a total, and a creation time that
 * stays null when absent.
 */
using System;
using Gardaria.Common.Enums;
using Gardaria.Commons;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public class SavedGame
    {
        [JsonProperty("found")]
        public int Found { get; set; }
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("created")]
        public DateTime? Created { get; set; }
    }
}
