/*
 * Daily rating series; for example, Rating[3] is the rating three days after StartDate.
 */
using Newtonsoft.Json;
using System;

namespace Gardaria.Connect.Responses
{
    public class RatingChanges : Response
    {
        [JsonProperty("StartDate")]
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Day 0 is StartDate
        /// </summary>
        [JsonProperty("Rating")]
        public int[] Rating { get; set; } 
    }
}
