/*
 * The player's own info: adds coins, premium state, level progress and social share flags to
 * PlayerInfo, and always reports Me as true. Create builds one from a plain PlayerInfo, and Update
 * copies a newer copy's fields over this one.
 */
using System;
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public class MyPlayerInfo : PlayerInfo
    {
        [JsonProperty("Coins")]
        public int? Coins { get; set; }

        [JsonProperty("Prm")]
        public int Premium { get; set; }

        [JsonProperty("PrmTry")]
        public bool PremiumTryOn { get; set; }

        [JsonProperty("CurrentLevel")]
        public int? CurrentLevel { get; set; }

        [JsonProperty("AvailableLevel")]
        public int? AvailableLevel { get; set; }

        /// <summary>
        /// Bits combine, so Facebook and Twitter together give 18; a byte holds all six bits.
        /// </summary>
        [Flags]
        public enum ShareStatuses : byte
        {
            None = 0,
            TFD = 1,
            Facebook = 2,
            GooglePlus = 4,
            Yahoo = 8,
            Twitter = 16,
            Vkontakte = 32
        }

        [JsonProperty("ShareStatus")]
        public ShareStatuses ShareStatus { get; set; }

        [JsonIgnore]
        public override bool Me
        {
            get { return true; }
        }

        public static MyPlayerInfo Create(PlayerInfo playerInfo)
        {
            var newMyInfo = new MyPlayerInfo()
            {
                Id = playerInfo.Id,
                SocialNetwork = playerInfo.SocialNetwork
            };
            // This resolves to an inherited Update, because playerInfo is typed as PlayerInfo, so
            // Coins, levels, premium and share status keep their defaults.
            newMyInfo.Update(playerInfo);
            return newMyInfo;
        }

        public void Update(MyPlayerInfo playerInfo)
        {
            // The inherited update runs first; then every own field is copied, so a null Coins or
            // level in the new copy clears the old value.
            base.Update(playerInfo);
            Coins = playerInfo.Coins;
            AvailableLevel = playerInfo.AvailableLevel;
            CurrentLevel = playerInfo.CurrentLevel;
            Premium = playerInfo.Premium;
            PremiumTryOn = playerInfo.PremiumTryOn;
            ShareStatus = playerInfo.ShareStatus;
        }
    }
}
