/*
 * Result of one round: the found words, score and hint usage come from JSON keys, while
 * RoundNumber, PlayingTime and Lang are JsonIgnore and must be filled in outside JSON.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using Gardaria.Commons;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public class RoundResult : IShareable
    {
        /// <summary>
        /// An ObservableCollection raises change notifications when words are added or removed, so
        /// bound views can update.
        /// </summary>
        [DataMember, JsonProperty("answersFoundByUser")]
        public ObservableCollection<string> FoundWords { get; set; }

        [DataMember, JsonProperty("roundScore")]
        public int Score { get; set; }

        [DataMember, JsonProperty("hintUse")]
        public List<int[]> HintUse { get; set; }

        [DataMember, JsonIgnore]
        public int RoundNumber { get; set; }

        [DataMember, JsonIgnore]
        public TimeSpan PlayingTime { get; set; }

        [DataMember, JsonIgnore]
        public string Lang { get; set; }
    }
}
