/*
 * Player profile read from JSON, where Newtonsoft attributes map short server keys such as GMRank
 * and AvaNum onto the properties; DataMember attributes are also present. Update merges a newer
 * copy into this instance. It copies most fields outright but keeps the current rating, points,
 * statistics and token when the newer copy lacks them, and then raises ObjectChanged. The
 * IsInvited setter raises the same event whenever its value really changes, so a single Update can
 * raise the event twice. AvatarUrl builds an image address from Id and AvatarNumber on every read.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Gardaria.Commons;
using Gardaria.Connect.Enums;
using Newtonsoft.Json;
namespace Gardaria.Connect.Responses
{
    [DebuggerDisplay("Id = {Id}, Name = {Name}")]
    public class PlayerInfo : Response, INotifyObjectChanged
    {
        /// <summary>
        /// Backing field for IsInvited, kept explicit so the setter can compare the old and new
        /// values and notify only on a change.
        /// </summary>
        bool _isInvited;
        #region Properties

        /// <summary>
        /// Read from the GMStat key through RawJsonConverter; Update keeps the current value when
        /// the incoming one is null.
        /// </summary>
        [DataMember, JsonConverter(typeof(RawJsonConverter))]
        [JsonProperty("GMStat")]
        public Statistics Statistics { get; set; }
        [DataMember]
        [JsonProperty("GMRank")]
        public int Rank { get; set; }
        [DataMember]
        [JsonProperty("Rating")]
        public int Rating { get; set; }
        /// <summary>
        /// Nullable, so a missing value stays null; Update replaces it only when the incoming value
        /// is above zero, because comparing null with 0 gives false.
        /// </summary>
        [DataMember]
        [JsonProperty("BestRating")]
        public int? BestRating { get; set; }
        [DataMember]
        [JsonProperty("GMPoints")]
        public int Points { get; set; }
        /// <summary>
        /// ListValue, ListRank and Index carry no DataMember attribute; Update copies them as they
        /// are, so a null in the incoming object clears the current value.
        /// </summary>
        [JsonProperty("ListValue")]
        public int? ListValue { get; set; }
        [JsonProperty("ListRank")]
        public int? ListRank { get; set; }
        [JsonProperty("Index")]
        public int? Index { get; set; }

        #endregion

        /// <summary>
        /// Builds short text that includes the inherited Error when IsError is set: with Error
        /// "Timeout" and Id 42 it returns "Timeout. Player Id: 42", and otherwise "Player Id: 42".
        /// </summary>
        public override string ToString()
        {
            string res = "";
            if (IsError)
                res += Error + ". ";
            res += "Player Id: " + Id;
            return res;
        }

        /// <summary>
        /// Updates player info and returns achivements.
        /// </summary>
        /// <param name="playerInfo">Updated player info</param>
        /// <returns>WordHub achievements</returns>
        public Achievements Update(PlayerInfo playerInfo)
        {
            Achievements achiv = Achievements.None;
            // These fields are copied unconditionally, so zeros or nulls in the incoming object
            // overwrite current values; Id, SocialNetwork, PreferredGameLang, InvitationLang,
            // HasActiveGames and HasOnlyWaitingGames are left untouched.
            AvatarNumber = playerInfo.AvatarNumber;
            Name = playerInfo.Name;
            Rank = playerInfo.Rank;
            Rating = playerInfo.Rating;
            FriendRank = playerInfo.FriendRank;
            IsFriend = playerInfo.IsFriend;
            IsBlocked = playerInfo.IsBlocked;
            // Assigning through the IsInvited setter raises ObjectChanged here if the value
            // differs, before the final notification below.
            IsInvited = playerInfo.IsInvited;
            Index = playerInfo.Index;
            ListRank = playerInfo.ListRank;
            ListValue = playerInfo.ListValue;
            // These four fields are replaced only when the incoming value is present, meaning a
            // positive number, a non-null object or a non-empty token; for example, incoming
            // Points of 0 keeps the current Points.
            if (playerInfo.BestRating > 0)
                BestRating = playerInfo.BestRating;
            if (playerInfo.Points > 0)
                Points = playerInfo.Points;
            if (playerInfo.Statistics != null)
                Statistics = playerInfo.Statistics;
            if (!String.IsNullOrEmpty(playerInfo.Token))
                Token = playerInfo.Token;
            
            // Raised once at the end even if no value changed.
            OnObjectChanged();
            return achiv;
        }

        /// <summary>
        /// Implements INotifyObjectChanged; subscribers learn that something changed but not which
        /// field.
        /// </summary>
        public event EventHandler ObjectChanged;
        void OnObjectChanged()
        {
            // The null check skips raising the event when no handler is attached; handlers receive
            // this instance as the sender.
            if (ObjectChanged != null)
                ObjectChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Player id
        /// </summary>
        [DataMember]
        [JsonProperty("Id")]
        public int Id { get; set; }
        /// <summary>
        /// Player name
        /// </summary>
        [DataMember]
        [JsonProperty("Name")]
        public string Name { get; set; }
        /// <summary>
        /// Player token
        /// </summary>
        [DataMember]
        [JsonProperty("Token")]
        public string Token { get; set; }
        /// <summary>
        /// Player avatar number
        /// </summary>

        [DataMember]
        [JsonProperty("AvaNum")]
        public int AvatarNumber { get; set; }
        /// <summary>
        /// Player friend Rank
        /// </summary>

        [DataMember]
        [JsonProperty("FriendRank")]
        public int FriendRank { get; set; }

        /// <summary>
        /// Always false here; because it is virtual, a derived type can override it.
        /// </summary>
        [JsonIgnore]
        public virtual bool Me
        {
            get { return false; }
        }

        /// <summary>
        /// Has DataMember but no JsonProperty attribute, and Update does not copy it.
        /// </summary>
        [DataMember]
		public SocialNetworks SocialNetwork { get; set; }
		
		[JsonIgnore]
        public string AvatarUrl
        {
            get {
                // An AvatarNumber of 0 yields null rather than a URL.
                if (AvatarNumber == 0)
                    return null;
                // Groups ids by thousands: Id 12345 gives 12.345, which truncates to 12, so the
                // path ends in 12/12345-3b.png for avatar 3.
                var group = (int)Math.Truncate(((double)Id / 1000));
                return String.Format("http://secure.avatars.example/static/avatar/{0}/{1}-{2}b.png", group, Id, AvatarNumber);
            }
        }

        [DataMember]
        [JsonProperty("IsInvited")]
        public bool IsInvited
        {
            get{ return _isInvited;}
            set
            {
                // Returns early when the value is unchanged, so repeated assignments of the same
                // value raise no event.
                if (_isInvited == value)
                    return;
                _isInvited = value;
                OnObjectChanged();
            }
        }

        /// <summary>
        /// HasActiveGames, HasOnlyWaitingGames and InvitationLang are JsonIgnore, so they are never
        /// read from JSON, and Update does not copy them.
        /// </summary>
        [JsonIgnore, DataMember]
        public bool HasActiveGames { get; set; }
        [JsonIgnore, DataMember]
        public bool HasOnlyWaitingGames { get; set; }
        [JsonIgnore, DataMember]
        public string InvitationLang { get; set; }
        [DataMember, JsonProperty("PreferredGameLang")]
        public string PreferredGameLang { get; set; }
        [DataMember, JsonProperty("IsBlocked")]
        public bool IsBlocked { get; set; }
        [DataMember, JsonProperty("IsFriend")]
        public bool IsFriend { get; set; }
    }              
}
