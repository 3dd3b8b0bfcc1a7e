/*
 * A friend entry that pairs a PlayerInfo with optional social-network accounts. Id, GetAvatarUrl,
 * GetSocialNetwork and GetSocialNetworkId all walk the same fixed order (Facebook, Google, Yahoo,
 * Twitter) and take the first account with a non-empty value. Id and GetAvatarUrl check the
 * player's own data first, GetSocialNetworkId checks it last, and GetSocialNetwork ignores it. Id,
 * GetAvatarUrl and GetSocialNetworkId read Player without a null check, so Player must be set
 * before they are used.
 */
using System;
using System.Diagnostics;
using Newtonsoft.Json;
using Gardaria.Commons;


namespace Gardaria.Connect.Responses
{
	[DebuggerDisplay("Id = {Player.Id}, Name = {Player.Name}")]
    public class WordHubFriend : IShareable
    {
        /// <summary>
        /// An Id of 0 here makes Id fall through to the social accounts.
        /// </summary>
        [JsonProperty("player")]
        public PlayerInfo Player { get; set; }

        /// <summary>
        /// May be null, and each of its four accounts may be null as well; every reader below
        /// guards both with a null check and the ?. operator.
        /// </summary>
        [JsonProperty("social")]
        public Socials Social { get; set; }

        /// <summary>
        /// One optional account per network; the getters give them priority in declaration order.
        /// </summary>
        [DebuggerDisplay("Facebook = {Facebook}, Google = {Google}, Yahoo = {Yahoo}, Twitter = {Twitter}")]
		public class Socials
        {
            [JsonProperty("facebook")]
            public SocialPlayer Facebook { get; set; }

            [JsonProperty("google")]
            public SocialPlayer Google { get; set; }

            [JsonProperty("yahoo")]
            public SocialPlayer Yahoo { get; set; }

            [JsonProperty("twitter")]
            public SocialPlayer Twitter { get; set; }
		}

        /// <summary>
        /// Nullable, so a missing or null lastActivity key leaves it null.
        /// </summary>
        [JsonProperty("lastActivity")]
        public DateTime? LastActivity { get; set; }

        /// <summary>
        /// Builds a prefixed key: player id 57 gives "d57", and with id 0 and a Facebook id "abc"
        /// it gives "fabc", so the letter tells the sources apart; with nothing set it returns the
        /// text "NULL" rather than null.
        /// </summary>
        public String Id
        {
            get
            {
                if (Player.Id != 0)
                    return "d" + Player.Id;
                if (Social != null)
                {
                    if (!String.IsNullOrEmpty(Social.Facebook?.Id))
                        return "f" + Social.Facebook.Id;
                    if (!String.IsNullOrEmpty(Social.Google?.Id))
                        return "g" + Social.Google.Id;
                    if (!String.IsNullOrEmpty(Social.Yahoo?.Id))
                        return "y" + Social.Yahoo.Id;
                    if (!String.IsNullOrEmpty(Social.Twitter?.Id))
                        return "t" + Social.Twitter.Id;
                }
                return "NULL";
            }
        }

        /// <summary>
        /// Prefers the player's own avatar URL, which is null when AvatarNumber is 0, then falls
        /// back to the first non-empty social avatar; returns null when none exists.
        /// </summary>
        public string GetAvatarUrl()
        {
            if (!string.IsNullOrEmpty(Player.AvatarUrl))
                return Player.AvatarUrl;
            if (Social != null)
            {
                if (!String.IsNullOrEmpty(Social.Facebook?.Avatar))
                    return Social.Facebook.Avatar;
                if (!String.IsNullOrEmpty(Social.Google?.Avatar))
                    return Social.Google.Avatar;
                if (!String.IsNullOrEmpty(Social.Yahoo?.Avatar))
                    return Social.Yahoo.Avatar;
                if (!String.IsNullOrEmpty(Social.Twitter?.Avatar))
                    return Social.Twitter.Avatar;
            }
            return null;
        }

        /// <summary>
        /// Reports the network of the first account with a non-empty id; the player's own id is
        /// ignored, so a friend with only a player id gives SocialNetworks.None.
        /// </summary>
        public SocialNetworks GetSocialNetwork()
        {
            if (Social != null)
            {
                if (!String.IsNullOrEmpty(Social.Facebook?.Id))
                    return SocialNetworks.Facebook;
                if (!String.IsNullOrEmpty(Social.Google?.Id))
                    return SocialNetworks.Google;
                if (!String.IsNullOrEmpty(Social.Yahoo?.Id))
                    return SocialNetworks.Yahoo;
                if (!String.IsNullOrEmpty(Social.Twitter?.Id))
                    return SocialNetworks.Twitter;
            }
            return SocialNetworks.None;
        }

        /// <summary>
        /// Unlike Id, this method ranks social ids above the player id and adds no prefix; with no
        /// social accounts and Player.Id 0 it returns "0", not null.
        /// </summary>
        public string GetSocialNetworkId()
        {
            if (Social != null)
            {
                if (!String.IsNullOrEmpty(Social.Facebook?.Id))
                    return Social.Facebook?.Id;
                if (!String.IsNullOrEmpty(Social.Google?.Id))
                    return Social.Google?.Id;
                if (!String.IsNullOrEmpty(Social.Yahoo?.Id))
                    return Social.Yahoo?.Id;
                if (!String.IsNullOrEmpty(Social.Twitter?.Id))
                    return Social.Twitter?.Id;
            }
            return Player.Id.ToString();
        }

        /// <summary>
        /// One account on a social network; Id drives which account the getters choose, only
        /// GetAvatarUrl reads Avatar, and this class never reads GlobalId or IsPlayer.
        /// </summary>
        [DebuggerDisplay("Id = {Id}, {IsPlayer}, Avatar = {Avatar}")]
        public class SocialPlayer
        {
            [JsonProperty("id")]
			public string Id { get; set; }

            [JsonProperty("globalId")]
            public string GlobalId { get; set; }

            [JsonProperty("avatar")]
            public string Avatar { get; set; }

            [JsonProperty("isPlayer")]
            public bool IsPlayer { get; set; }
        }
    }
}
