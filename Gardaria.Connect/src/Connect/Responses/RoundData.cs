/*
 * GameData holds the ordered list of rounds, and each RoundData carries one round's seed,
 * scrambled text, answer count and seed id as read from JSON.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    [DataContract]
    public class GameData
    {
        [DataMember, JsonProperty("rounds")]
        public List<RoundData> Rounds { get; set; }

        /// <summary>
        /// Starts Rounds as an empty list, so a GameData built in code, or from JSON without a
        /// rounds key, has a list instead of null.
        /// </summary>
        public GameData()
        {
            this.Rounds = new List<RoundData>();
        }
    }

    [DataContract]
    public class RoundData
    {
        [DataMember, JsonProperty("seed")]
        public string Seed { get; set; }

        [DataMember, JsonProperty("scrambled")]
        public string Scrambled { get; set; }

        /// <summary>
        /// JsonIgnore keeps IsFinished out of the server JSON; only the DataMember path carries it.
        /// </summary>
        [DataMember, JsonIgnore]
        public bool IsFinished { get; set; }

        [DataMember, JsonProperty("answersCount")]
        public int AnswersCount { get; set; }

        [DataMember, JsonProperty("seedId")]
        public int SeedId { get; set; }
    }
}
