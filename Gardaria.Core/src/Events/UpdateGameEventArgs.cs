/*
 * Event arguments carrying one GameInfo, set once in the constructor and then exposed read-only
 * through the GameInfo property.
 */
using System;
using Gardaria.Connect.Responses;

namespace Gardaria.Core.Events
{
    public class UpdateGameEventArgs : EventArgs
    {
        private readonly GameInfo _gameInfo;

        public UpdateGameEventArgs(GameInfo gameInfo)
        {
            _gameInfo = gameInfo;
        }

        public GameInfo GameInfo
        {
            get { return _gameInfo; }
        }
    }
}
