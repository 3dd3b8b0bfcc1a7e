/*
 * Holds one game's state as sent by the server; properties are read from short JSON names and are
 * also marked for DataContract serialization. Update merges a newer copy into this instance. The
 * computed properties work out the current round, whether the game is completed and whether the
 * player may play next, using the two round counters and the finish time.
 */
using System.Diagnostics;
using System;
using System.Runtime.Serialization;
using Gardaria.Commons;
using Gardaria.Connect.Enums;
using Gardaria.Games.WordHub;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    [DataContract]
    [DebuggerDisplay("Id = {Id}, PlayerInfo = {Opponent}")]
    public class GameInfo : Response, IShareable
    {
        [JsonProperty("GameId")]
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Opponent, Rounds and Data keep their old values when the new copy has them null. Every
        /// other field, including a null FinishedDateTime, is overwritten, and Id is not copied.
        /// </summary>
        public void Update(GameInfo newGameInfo)
        {
            if (newGameInfo.Opponent != null)
            {
                Opponent = newGameInfo.Opponent;
            }
            MyRoundNumber = newGameInfo.MyRoundNumber;
            OpponentRoundNumber = newGameInfo.OpponentRoundNumber;
            WinnerId = newGameInfo.WinnerId;
            CreatedDateTime = newGameInfo.CreatedDateTime;
            FinishedDateTime = newGameInfo.FinishedDateTime;
            GameStatus = newGameInfo.GameStatus;
            if (newGameInfo.Rounds != null)
            {
                Rounds = newGameInfo.Rounds;
            }
            if (newGameInfo.Data != null)
            {
                Data = newGameInfo.Data;
            }
        }

        [JsonProperty("Opponent")]
        [DataMember]
        public PlayerInfo Opponent { get; set; }

        [JsonProperty("MyRoundNum")]
        [DataMember]
        public int MyRoundNumber { get; set; }

        [JsonProperty("OppRoundNum")]
        [DataMember]
        public int OpponentRoundNumber { get; set; }

        /// <summary>
        /// Player Id of the winner
        /// </summary>
        [JsonProperty("WinnerId")]
        [DataMember]
        public int WinnerId { get; set; }

        [JsonProperty("Created")]
        [DataMember]
        public DateTime CreatedDateTime { get; set; }

        [JsonProperty("Finished")]
        [DataMember]
        public DateTime? FinishedDateTime { get; set; }

        [JsonProperty("Status")]
        [DataMember]
        public GameStatus GameStatus { get; set; }

        [DataMember]
        [JsonProperty("Rounds")]
        public GameRoundInfo[] Rounds { get; set; }

        /// <summary>
        /// The data object that was set by the ownership of this game when it was created.
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(RawJsonConverter))]
        [JsonProperty("Data")]
        public GameData Data { get; set; }

        /// <summary>
        /// Round number that is not completed by any of players
        /// </summary>
        [JsonIgnore]
        public int RoundNumber { get { return Math.Max(1, Math.Min(MyRoundNumber, OpponentRoundNumber)); } }

        /// <summary>
        /// Completed past round three or once a finish time exists; for example counters 4 and 4
        /// give RoundNumber 4, so the game is completed.
        /// </summary>
        public bool IsCompleted
        {
            get { return RoundNumber > 3 || FinishedDateTime != null; }
        }

        /// <summary>
        /// True only when the game is not completed and the player is not ahead: counters 2 and 2
        /// give true, while 3 and 2 give false until the opponent catches up.
        /// </summary>
        public bool NextRoundAvailable
        {
            get
            {
                return !IsCompleted && MyRoundNumber <= OpponentRoundNumber;
            }
        }

        /// <summary>
        /// The finish time when present, otherwise the creation time.
        /// </summary>
        public DateTime LastDateTime { get { return FinishedDateTime ?? CreatedDateTime; } }

        [JsonProperty("Lang")]
        [DataMember]
        public string Lang { get; set; }

        #region object overrides

        public override string ToString()
        {
            return "GameId=" + Id;
        }

        /// <summary>
        /// The hash depends only on Id, while Equals stays the inherited one.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }
        #endregion
    }
}
