/*
 * Messenger message pairing a game id with its GameInfo; the id is fixed at construction, while
 * GameInfo has a private setter.
 */
using Gardaria.Connect.Responses;
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class GameChangedMessage : TinyMessageBase
    {
        public GameChangedMessage(object sender, int gameId, GameInfo gameInfo)
            : base(sender)
        {
            GameId = gameId;
            GameInfo = gameInfo;
        }

        public int GameId { get; }

        public GameInfo GameInfo { get; private set; }
    }
}
