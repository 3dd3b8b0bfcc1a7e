using System.Collections.Generic;
using Gardaria.Common.Responses;
using Gardaria.Connect.Responses;

namespace Gardaria.Games.WordHub.Connect.WordHub.Responses
{
    /// <summary>
    /// A friend list that can instead carry a server error: built from a friend array it has no
    /// error, while built from a Response it is empty and exposes that response's Error and
    /// ErrorMessage.
    /// </summary>
    public class WordHubFriends : List<WordHubFriend>, IResponse, IEntityArray
    {
        readonly Response _response;
        private const string UserLevelError = "user";
        private const string BadTokenError = "noAuth";

        public WordHubFriends(WordHubFriend[] friends) : base(friends)
        {
        }

        public WordHubFriends(Response response)
        {
            _response = response;
        }

        public string Error
        {
            get { return _response == null ? null : _response.Error; }
        }
        public string ErrorMessage
        {
            get { return _response == null ? null : _response.ErrorMessage; }
        }
        public bool IsError
        {
            // True only for the "user" code; IsForceLogout is true only for "noAuth", and any
            // other code leaves both false.
            get { return !string.IsNullOrEmpty(Error) && UserLevelError.Equals(Error); }
        }
        public bool IsForceLogout
        {
            get { return !string.IsNullOrEmpty(Error) && BadTokenError.Equals(Error); }
        }
    }
}
