using System.Collections.Generic;
using Gardaria.Common.Responses;

namespace Gardaria.Connect.Responses
{
    /// <summary>
    /// A player list that may carry an error instead of players; when built from an error, the list
    /// is empty.
    /// </summary>
    public class PlayerInfos : List<PlayerInfo>, IResponse, IEntityArray
    {
        private readonly Response _response;

        /// <summary>
        /// If user is not found by find method, it return error
        /// </summary>
        private const string UserLevelError = "user";

        /// <summary>
        /// If the UToken is bad, it return error
        /// </summary>
        private const string BadTokenError = "noAuth";

        public PlayerInfos(IEnumerable<PlayerInfo> playerInfo) : base(playerInfo)
        {
            
        }

        public PlayerInfos(Response response)
        {
            _response = response;
        }

        public string Error { get { return _response == null ? null : _response.Error; } }

        public string ErrorMessage { get { return _response == null ? null : _response.ErrorMessage; } }

        /// <summary>
        /// Unlike Response.IsError, only the "user" code counts as an error here, so a noAuth
        /// response gives IsError false and is seen only through IsForceLogout.
        /// </summary>
        public bool IsError { get { return !string.IsNullOrEmpty(Error) && UserLevelError.Equals(Error); } }

        public bool IsForceLogout { get { return !string.IsNullOrEmpty(Error) && BadTokenError.Equals(Error); } }

        /// <summary>
        /// Never set here, so it stays 0.
        /// </summary>
        public int Id { get; private set; }
    }

}
