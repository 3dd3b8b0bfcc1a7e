/*
 * Reply to the game list request. It carries win, draw and game counts, the games and pending
 * invitations, per-level-pack statistics and the timing of a pending random game, each read from
 * its short JSON name. The nullable fields stay null when the server omits them.
 */
using System;
using System.Collections.Generic;
using Gardaria.Common.Responses;
using Gardaria.Connect.Enums;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public class GameInfos : Response
    {
        [JsonProperty("WinCnt")]
        public int WinCount { get; set; }

        [JsonProperty("DrawCnt")]
        public int DrawCount { get; set; }

        [JsonProperty("GamesCnt")]
        public int GamesCount { get; set; }

        [JsonProperty("APIVer")]
        public string ApiVersion { get; set; }

        [JsonProperty("Games")]
        public List<GameInfo> Games { get; set; }

        [JsonProperty("Invites")]
        public List<InvitationInfo> Invitations { get; set; }

        [JsonProperty("LevelsStat")]
        public List<LevelStat> LevelsStat { get; set; }

        [JsonProperty("RndGameCreated")]
        public DateTime? RandomGameCreated { get; set; }

        [JsonProperty("RndGameCreatedDelta")]
        public int? RandomGameCreatedDelta { get; set; }
    }
}
