/*
 * Client calls for the WordHub word game, built on the Request helpers inherited from BaseConnect:
 * each method fills a string-to-string parameter map, sends it to one server endpoint and turns
 * the reply into a typed response, a string array or a bool. Online calls start games, start and
 * end rounds and give up; offline calls fetch word lists and answers, read the last saved round
 * and report an offline game. GetOfflineWords, GetAnswers and GetFriends catch exceptions and
 * return null instead.
 */
using System;
using System.Threading.Tasks;
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using Gardaria.Games.WordHub.Connect.Responses;
using Gardaria.Games.WordHub.Connect.WordHub.Responses;
using Newtonsoft.Json;

namespace Gardaria.Games.WordHub.Connect.Connect
{
    public class WordHubGaming : BaseConnect
    {
        /// <summary>
        /// Parses a games list from already fetched JSON; null values are skipped, leaving property
        /// defaults in place.
        /// </summary>
        public GameInfosWithStat GetGames(string raw)
        {
            return JsonConvert.DeserializeObject<GameInfosWithStat>(raw, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public Task<GameInfosWithStat> GetGames(int fromId = 0, int limit = 100)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"fromId", fromId.ToString()},
                    {"v", "1"}
                };
            // A negative limit leaves the parameter out entirely, while zero is still sent.
            if (limit >= 0)
            {
                parameters["limit"] = limit.ToString();
            }
            return Request<GameInfosWithStat>("game/getGamesWithStat", parameters);
        }

        public async Task<string[][][]> GetOfflineWords(string lang)
        {
            // Network failures, parse failures and blank replies all give null, so callers can't
            // tell them apart.
            try
            {
                string response = await Request("wordhub/getOfflineWords", "lang", lang);
                if (string.IsNullOrWhiteSpace(response))
                    return null;

                return JsonConvert.DeserializeObject<string[][][]>(response);
            }
            catch
            {
                return null;
            }
        }

        public async Task<string[]> GetAnswers(string lang, string seedWord)
        {
            try
            {
                var parameters = new System.Collections.Generic.Dictionary<string, string>
				    { 
                        {"lang", lang}, 
                        {"word", seedWord}
                    };
                string response = await Request("wordhub/getSeed", parameters);
                if (string.IsNullOrWhiteSpace(response))
                    return null;

                // The reply maps words to answer lists, and the entry whose key equals the seed
                // ignoring case is returned, so seed "Stone" matches key "stone". No match, a
                // parse error or a null seedWord all end in null.
                var words = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string[]>>(response);
                if (words != null)
                {
                    foreach (var pair in words)
                    {
                        if (seedWord.Equals(pair.Key, StringComparison.OrdinalIgnoreCase))
                            return pair.Value;
                    }
                }
            }
            catch { }

            return null;
        } 

        /// <summary>
        /// Request a random game
        /// </summary>
        public Task<WordHubGame> StartRandomGame(string lang)
        {
            return StartGame(true, 0, lang);
        }

        /// <summary>
        /// request a game with a specific player or get the current game with this particular player
        /// </summary>
        public Task<WordHubGame> StartGame(int opponentId, string lang)
        {
            return StartGame(false, opponentId, lang);
        }

        /// <summary>
        /// Start a round for an active game. Find out seed/scrambled words.
        /// </summary>
        public Task<WordHubRound> StartRound(int gameId)
        {
            return Request<WordHubRound>("wordhub/startRound", "gameId", gameId);
        }

        Task<WordHubGame> StartGame(bool random, int opponentId, string lang)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>
				{ 
                    { "lang", lang}
                };
            // A random game sends no opId, so opponentId is ignored.
            if (!random)
            {
                parameters.Add("opId", opponentId.ToString());
            }

            return Request<WordHubGame>("wordhub/startGame", parameters);
        }

        public Task<WordHubGame> EndRound(int gameId, int roundNumber, object roundData, string lang)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>
				{ 
                    { "lang", lang},
                    {"gameId", gameId.ToString()},
                    {"round", roundNumber.ToString()}
                };
            // Round data goes as one JSON string in "result"; null leaves it out.
            if (roundData != null)
            {
                parameters.Add("result", JsonConvert.SerializeObject(roundData));
            }

            return Request<WordHubGame>("wordhub/endRound", parameters);
        }

        public async Task<GameInfo> GiveUp(int gameId)
        {
            // Gives up by calling the endGame endpoint for this game and reading its reply as
            // GameInfo, ignoring null values.
            return JsonConvert.DeserializeObject<GameInfo>(await EndGame(gameId), new JsonSerializerSettings{ NullValueHandling = NullValueHandling.Ignore });
        }

        /// <summary>
        /// Retrieve a last saved state of the offline round. By 'saved state' we mean the game exit while round was not finished, i.e. neither win or loss.
        /// So before the next game API must allow player to continue the game he left.
        /// </summary>
        /// <param name="isUntimed">Is the round untimed</param>
        /// <returns>
        /// returns null in case there is no persisted offline round. 
        /// Otherwise returns the saved offline round
        /// </returns>
        public async Task<WordHubLastRound> GetLastRoundStat(bool isUntimed, string lang)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"lang", lang},
                    // important! We are interested in the round which were not yet ended
                    { "finished", "0"},
                };
            // Untimed is sent only when true; otherwise the parameter is absent.
            if (isUntimed)
            {
                parameters["untimed"] = "1";
            }
            return await Request<WordHubLastRound>("wordhub/getLastRoundStat", parameters);
        }

        public async Task<bool> EndOfflineGame(string seed, TimeSpan roundTime, string[] wordsFound, int wordsTotal, bool isUntimed, bool finished, string lang)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"lang", lang},
                };
            if (seed != null)
            {
                parameters.Add("seed", seed);
            }
            if (wordsFound != null)
            {
                // Found words go as one comma-joined value, for example "stone,notes".
                parameters.Add("wordsFound", string.Join(",", wordsFound));
            }
            parameters.Add("wordsTotal", wordsTotal.ToString());
            // The flag sent is "timed", the inverse of isUntimed, and only for timed rounds.
            if (!isUntimed)
            {
                parameters.Add("timed", "true");
            }
            parameters.Add("finished", finished? "1" : "0");
            // Whole seconds rounded by the "#" format: 65.6 s gives "66", and a zero-length round
            // gives an empty string.
            parameters.Add("roundTime", roundTime.TotalSeconds.ToString("#"));
            string response = await Request("wordhub/endGame", parameters);
            // Only a literal "null" body counts as success; any other reply, including none,
            // returns false.
            if (response == "null")
                return true;
            return false;
        }

        Task<string> EndGame(int gameId)
        {
            return Request("wordhub/endGame", "gameId", gameId);
        }

        public async Task<WordHubFriends> GetFriends(string search = null, int page = 0, int count = 20, string fbToken = null, string gpToken = null)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"page", page.ToString()},
                    {"count", count.ToString()}
                };
            // Empty search and token values are left out rather than sent blank.
            if (!String.IsNullOrEmpty(search))
            {
                parameters["search"] = search;
            }
            if (!String.IsNullOrEmpty(fbToken))
            {
                parameters["fbToken"] = fbToken;
            }
            if (!String.IsNullOrEmpty(gpToken))
            {
                parameters["gpToken"] = gpToken;
            }
            var response = await Request("friendList/getWithSocial", parameters);
            if (response == null) return null;
            try
            {
                WordHubFriends wordHubFriends;
                // A body starting with {"error is read as an error Response and wrapped in an
                // empty WordHubFriends; anything else must parse as a friend array, and a parse
                // failure returns null.
                if (!response.StartsWith("{\"error"))
                    wordHubFriends = new WordHubFriends(JsonConvert.DeserializeObject<WordHubFriend[]>(response));
                else
                    wordHubFriends = new WordHubFriends(JsonConvert.DeserializeObject<Response>(response));
                return wordHubFriends;
            }
            catch { }

            return null;
        }
    }
}
