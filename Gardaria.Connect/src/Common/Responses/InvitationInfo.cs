/*
 * Holds a game invitation as read from JSON by Newtonsoft.Json: the opposing player, its creation
 * time, an Outgoing flag and a language code.
 */
using System;
using Gardaria.Connect.Responses;
using Newtonsoft.Json;

namespace Gardaria.Common.Responses
{
    public class InvitationInfo
    {
        [JsonProperty("Opponent")]
        public PlayerInfo Opponent{get; set;}
        [JsonProperty("Created")]
        public DateTime CreatedDateTime { get; set; }
        [JsonProperty("Outgoing")]
        public bool Outgoing { get; set; }
        [JsonProperty("Lang")]
        public string Lang { get; set; }
    }
}
