/*
 * Wraps the game server's player, game, leaderboard, friend-list and block-list endpoints; each
 * method builds its form fields and hands them to BaseConnect's Request overloads. Most calls
 * return a typed reply parsed by Request<T>. Endpoints that answer with a bare JSON array of
 * players go through RequestPlayerInfos, which also recognises an error object in place of the
 * array. Invite only reports whether a body came back. The token stored through Setup and the
 * configured user agent are attached to every call here by the base class.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Gardaria.Connect.Responses;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace Gardaria.Connect
{
    public class Gaming : BaseConnect
    {
        public Task<PlayerInfo> Update(int points, object stat = null)
        {
            // Points are always sent; the optional stat object is serialized to a JSON string and
            // sent in GMStat.
            var parameters = new Dictionary<string, string>() { { "GMPoints", points.ToString() } };
            if (stat != null)
            {
                parameters.Add("GMStat", JsonConvert.SerializeObject(stat));
            }
            return Request<PlayerInfo>("player/update", parameters);
        }

        public Task<PlayerInfo> GetPlayerInfo(int userId)
        {
            return Request<PlayerInfo>("player/get", "Id", userId);
        }

        public Task<PlayerInfos> Find(string name)
        {
            return RequestPlayerInfos("player/find", "Name", name);
        }

        public Task<PlayerInfos> GetRecent()
        {
            return RequestPlayerInfos("player/getRecent");
        }

        public Task<PlayerInfos> GetTop(string leaderBoardType, bool onlyFriends = false, bool showMe = false, int fromIndex = 0, int count = 0)
        {
            var parameters = new Dictionary<string, string> { { "type", leaderBoardType } };
            // Only options that are set are sent: friends and showMe go as 1, and count goes when
            // it is positive.
            if (onlyFriends)
            {
                parameters["friends"] = "1";
            }
            if (showMe)
            {
                parameters["showMe"] = "1";
            }
            // fromIndex is sent for every value except int.MaxValue, so the default 0 is sent too;
            // for example GetTop(type, count: 10) posts type, fromIndex=0 and count=10.
            if (fromIndex != int.MaxValue)
            {
                parameters["fromIndex"] = fromIndex.ToString();
            }
            if (count > 0)
            {
                parameters["count"] = count.ToString();
            }
            return RequestPlayerInfos("player/getTop", parameters);
        }

        /// <summary>
        /// Invites opponent.
        /// </summary>
        /// <param name="opponentId">Sets explicit opponent by his user Id.</param>
        /// <param name="lang">The language of the game</param>
        /// <returns>True if invitation is successful, otherwise false</returns>
        public async Task<bool> Invite(int opponentId, string lang)
        {
            var parameters = new Dictionary<string, string> { { "opId", opponentId.ToString() } };
            // A blank or whitespace language is left out rather than sent empty.
            if (!string.IsNullOrWhiteSpace(lang))
            {
                parameters["lang"] = lang;
            }
            var response = await Request("game/invite", parameters);
            // True for any body, including one that carries an error code; false only when the
            // request failed and Request returned null.
            return response != null;
        }

        /// <summary>
        /// A null opponent starts a random game; otherwise the game is created against that user.
        /// gameData, when given, is sent as a JSON string in the data field.
        /// </summary>
        public Task<GameInfo> StartMultiPlayer(int? opponentId = null, object gameData = null)
        {
            string dataString = null;
            if (gameData != null)
            {
                dataString = JsonConvert.SerializeObject(gameData);
            }
            return NewGame(opponentId == null, opponentId == null ? 0 : opponentId.Value, dataString);
        }

        /// <summary>
        /// Sends either random=1 or opId, never both, and sends data only when it is not null.
        /// </summary>
        private Task<GameInfo> NewGame(bool random = true, int opponentId = 0, string data = null)
        {
            var parameters = new Dictionary<string, string>();
            if (data != null)
            {
                parameters.Add("data", data);
            }
            if (random)
            {
                parameters.Add("random", "1");
            }
            else
            {
                parameters.Add("opId", opponentId.ToString());
            }

            return Request<GameInfo>("game/newGame", parameters);
        }

        public Task<GameInfos> GetGames(int fromId = 0, int limit = 100)
        {
            // v=1 is always sent; limit is sent for any non-negative value, including 0, and
            // omitted when it is negative.
            var parameters = new Dictionary<string, string> { { "fromId", fromId.ToString() }, { "v", "1" } };
            if (limit >= 0)
            {
                parameters["limit"] = limit.ToString();
            }

            return Request<GameInfos>("game/getGames", parameters);
        }

        public Task<GameInfo> GetGame(int gameId)
        {
            return Request<GameInfo>("game/getGame", "gameId", gameId);
        }

        public Task<GameInfos> DeclineInvitation(int opponentId)
        {
            return Request<GameInfos>("game/declineInvite", "opId", opponentId);
        }

        /// <summary>
        /// The friend and block list methods each post a single userId and parse the reply as a
        /// list of players.
        /// </summary>
        public Task<PlayerInfos> AddFriend(int userId)
        {
            return RequestPlayerInfos("friendList/add", "userId", userId);
        }

        public Task<PlayerInfos> RemoveFriend(int userId)
        {
            return RequestPlayerInfos("friendList/remove", "userId", userId);
        }

        public Task<PlayerInfos> AddToBlackList(int userId)
        {
            return RequestPlayerInfos("blackList/add", "userId", userId);

        }

        public Task<PlayerInfos> RemoveFromBlackList(int userId)
        {
            return RequestPlayerInfos("blackList/remove", "userId", userId);
        }

        public Task<PlayerInfos> FriendList()
        {
            return RequestPlayerInfos("friendList/get");
        }

        public Task<PlayerInfos> BlackList()
        {
            return RequestPlayerInfos("blackList/get");
        }

        public Task<RatingChanges> GetRatingChanges()
        {
            return Request<RatingChanges>("player/getRatingChart");
        }

        #region PlayerInfos

        /// <summary>
        /// Single-field overloads that feed the dictionary overload below.
        /// </summary>
        protected async Task<PlayerInfos> RequestPlayerInfos(string apiName, string paramName, int paramValue)
        {
            return await RequestPlayerInfos(apiName, new Dictionary<string, string> { { paramName, paramValue.ToString() } });
        }

        protected async Task<PlayerInfos> RequestPlayerInfos(string apiName, string paramName, string paramValue)
        {
            return await RequestPlayerInfos(apiName, new Dictionary<string, string> { { paramName, paramValue } });
        }

        /// <returns>Null if failure to make a request, else PlayerInfos</returns>
        protected async Task<PlayerInfos> RequestPlayerInfos(string apiName, IDictionary<string, string> parametersCollection = null)
        {
            // Unlike Request<T>, this path does not catch JSON exceptions, so a malformed body
            // throws to the awaiting caller; a noAuth reply also raises no forced-logout event.
            var responseStr = await Request(apiName, parametersCollection);
            if (responseStr == null)
            {
                return null;
            }
            PlayerInfos playerInfos;
            // Success returns a bare array and failure returns an object. The test is on the raw
            // prefix, so the error key must come first with no leading whitespace; for example
            // {"error":"noAuth"} yields an empty list whose IsForceLogout is true.
            if (responseStr.StartsWith("{\"error"))
            {
                playerInfos = new PlayerInfos(JsonConvert.DeserializeObject<Response>(responseStr));
            }
            else
            {
                playerInfos = new PlayerInfos(JsonConvert.DeserializeObject<PlayerInfo[]>(responseStr));
            }
            return playerInfos;
        }
        #endregion
    }
}
