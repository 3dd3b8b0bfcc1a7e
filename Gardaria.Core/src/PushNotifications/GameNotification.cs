/*
 * Data-contract model of a game push notification: ids, badge count, language, text, game status
 * and a dictionary of extra string values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gardaria.Connect.Enums;

namespace Gardaria.Core.PushNotifications
{
    [DataContract]
    public class GameNotification
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int GameId { get; set; }

        [DataMember]
        public int Badge { get; set; }

        [DataMember]
        public string Lang { get; set; }

        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Computed from the ids with no setter, and GameId is checked first: GameId 7 with UserId
        /// 3 gives NextRound, GameId 0 with UserId 3 gives Invite, and both zero or below give
        /// Unknown.
        /// </summary>
        [DataMember]
        public NotificationType NotificationType
        {
            get
            {
                if (GameId > 0)
                    return NotificationType.NextRound;
                if (UserId > 0)
                    return NotificationType.Invite;
                return NotificationType.Unknown;
            }
        }

        [DataMember]
        public NotificationGameStatus GameStatus { get; set; }

        [DataMember]
        public Dictionary<string, string> Values { get; set; }
        
    }
}
