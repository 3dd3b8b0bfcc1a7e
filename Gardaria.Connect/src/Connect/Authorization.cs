/*
 * Wraps the account and player endpoints of the game server: registration, email and social
 * logins, logout, current-player lookup, purchases, trial and premium, sharing, coins, language
 * and level statistics. Most methods pack their arguments into a string dictionary or a single
 * name/value pair and pass it with an endpoint name to the inherited Request methods. Typed calls
 * return a parsed MyPlayerInfo, while plain string replies are read here as empty text, numeric
 * text or a non-null value. Register and each login variant go through the protected Login
 * overload. UserToken and UserAgent come from the base class and are only read here.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Gardaria.Connect.Responses;

namespace Gardaria.Connect
{
    public class Authorization : BaseConnect
    {
        /// <summary>
        /// Sends the same fields as the email login plus a display name, so a successful
        /// registration returns the new player just as a login would.
        /// </summary>
        public Task<MyPlayerInfo> Register(string email, string password, string name)
        {
            const string apiName = "registration";
            var parametersCollection = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"email", email},
                    {"psw", password},
                    {"Name", name}
                };
            // Routes through the shared Login overload so registration and every login variant
            // return the same MyPlayerInfo shape.
            return Login(apiName, parametersCollection);
        }

        public async Task<bool> RegisterPushNotification(string deviceToken)
        {
            // Registration succeeds only when the server replies with an empty body.
            var response = await Request("initNotif", "token", deviceToken);
            return response != null && string.IsNullOrWhiteSpace(response);
        }

        public Task<MyPlayerInfo> Login(string email, string password)
        {
            const string apiName = "login";
            var parametersCollection = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"email", email},
                    {"psw", password}
                };
            return Login(apiName, parametersCollection);
        }

        public Task<MyPlayerInfo> GoogleLogin(string accessToken)
        {
            const string apiName = "loginGoogle";
            var parametersCollection = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"accessToken", accessToken}
                };

            return Login(apiName, parametersCollection);
        }

        public Task<MyPlayerInfo> FacebookLogin(string accessToken)
        {
            const string apiName = "loginFacebook";
            var parametersCollection = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "accessToken", accessToken}
                };

            return Login(apiName, parametersCollection);
        }

        public async Task<bool> Logout(string token = null)
        {
            const string apiName = "logout";
            // With no token, null parameters are passed instead of an empty UToken, leaving the
            // base Request to decide which session ends.
            var response = await Request(apiName, token == null ? null : new System.Collections.Generic.Dictionary<string, string> { { "UToken", token } });
            // Any non-null reply counts as success, whatever its text.
            return response != null;
        }

        public Task<MyPlayerInfo> GetUser(string token = null)
        {
            // An explicit token takes precedence over the stored UserToken, so another account's
            // player can be fetched without replacing the session.
            var currentToken = token ?? UserToken;
            // Without any token no request is made and the returned task itself is null, not a
            // task holding null.
            if (currentToken == null)
                return null;

            const string apiName = "player/getCurrent";
            var parametersCollection = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"UToken", currentToken}
                };
            return Request<MyPlayerInfo>(apiName, parametersCollection);
        }

        /// <summary>
        /// This is the common exit for Register and the login variants; each one only supplies its
        /// endpoint name and form fields.
        /// </summary>
        protected Task<MyPlayerInfo> Login(string apiName, System.Collections.Generic.IDictionary<string, string> parametersCollection)
        {
            return Request<MyPlayerInfo>(apiName, parametersCollection);
        }

        /// <summary>
        /// Builds the address locally without any request; the mode is the enum name in lower case,
        /// e.g. SocialNetworks.Facebook gives mode=facebook, while the user agent and callback are
        /// URL-encoded.
        /// </summary>
        public string GetExternalLoginUrl(SocialNetworks socialNetwork, string callbackUrl)
        {
            var uriBuilder = new UriBuilder("https://secure.lexicon.example/api/loginExt.ashx");
            var query = String.Format("GardariaUA={0}&mode={1}&callback={2}",
                                                WebUtility.UrlEncode(UserAgent),
                                                socialNetwork.ToString().ToLower(),
                                                WebUtility.UrlEncode(callbackUrl));
            // Keeps any query already in the base address and appends with an ampersand.
            if (!String.IsNullOrWhiteSpace(uriBuilder.Query))
            {
                uriBuilder.Query += "&";
            }
            uriBuilder.Query += query;
            return uriBuilder.Uri.ToString();
        }

        /// <summary>
        /// UserToken is read when the call is made, so a purchase is tied to whichever session is
        /// current at that moment.
        /// </summary>
        public Task<MyPlayerInfo> SubmitInAppPurchases(string sku, string lang, string receipt, object data)
        {
            const string apiName = "player/regInAppPurchase";
            var parametersCollection = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"UToken", UserToken},
                    {"sku", sku},
                    {"lang", lang},
                    {"receipt", receipt}
                };
            // The extra data is sent as its ToString text rather than serialized, so callers must
            // pass something whose ToString is the wanted payload.
            if (data != null)
                parametersCollection.Add("data", data.ToString());

            return Request<MyPlayerInfo>(apiName, parametersCollection);
        }

        public async Task<MyPlayerInfo.ShareStatuses?> RegisterSharing(SocialNetworks socialNetwork)
        {
            const string apiName = "game/regShare";
            string socialNetworkName;
            // Each network has a two-letter server code; unlisted networks return null without a
            // request.
            switch (socialNetwork)
            {
                case SocialNetworks.Facebook:
                    socialNetworkName = "FB";
                    break;
                case SocialNetworks.Google:
                    socialNetworkName = "GP";
                    break;
                case SocialNetworks.Twitter:
                    socialNetworkName = "TW";
                    break;
                case SocialNetworks.Vkontakte:
                    socialNetworkName = "VK";
                    break;
                default:
                    return null;
            }
            int result;
            // A non-numeric reply returns null; a number is narrowed to a byte before being cast
            // to the status.
            if (!Int32.TryParse(await Request(apiName, "socialNetwork", socialNetworkName), out result))
                return null;
            // The byte cast keeps only the low eight bits, e.g. a reply of 257 becomes 1 before it
            // is mapped to a ShareStatuses value.
            return (MyPlayerInfo.ShareStatuses)(Byte)result;
        }

        /// <summary>
        /// Fire-and-forget: the caller cannot await it and any failure is not reported back.
        /// </summary>
        public async void RegTrial()
        {
            const string apiName = "game/regTrialActivity";
            await Request(apiName, null);
        }

        public Task<MyPlayerInfo> SetTrial(bool turnOn)
        {
            const string apiName = "premium/try";
            // The boolean travels as the text "1" or "0" in the "on" field.
            return Request<MyPlayerInfo>(apiName, "on", turnOn ? "1" : "0");
        }

        /// <summary>
        /// The requested amount is sent as the hint count, and the caller receives the balance the
        /// server reports instead of subtracting locally.
        /// </summary>
        public async Task<int> SpendCoins(int coins)
        {
            const string apiName = "game/regHint";
            int newCoins;
            // -1 signals a failed or non-numeric reply; otherwise the server's new coin balance is
            // returned.
            if (!Int32.TryParse(await Request(apiName, "count", coins), out newCoins))
                return -1;
            return newCoins;
        }

        public Task<string> SetPrefferedLang(string lang)
        {
            const string apiName = "game/setLang";
            // The raw reply text is returned unparsed, so callers must interpret it themselves.
            return Request(apiName, "lang", lang);
        }

        /// <summary>
        /// Fire-and-forget like RegTrial; the caller never learns whether the stats were stored.
        /// </summary>
        public async void SetLevelStat(string token, string lang, int level, int untimedGamesPlayed, int untimedAnswersFound, int timedGamesPlayed, int timedAnswersFound)
        {
            const string apiName = "game/setLevelStat";
            // Every counter is sent as ToString text, and the token comes from the argument
            // instead of UserToken, so statistics can be posted for an explicitly given session.
            var parameters = new System.Collections.Generic.Dictionary<string, string>
				{
					{"UToken", token},
					{"lang", lang},
					{"level", level.ToString()},
					{"untimedGamesPlayed", untimedGamesPlayed.ToString()},
					{"untimedAnswersFound", untimedAnswersFound.ToString()},
					{"timedGamesPlayed", timedGamesPlayed.ToString()},
					{"timedAnswersFound", timedAnswersFound.ToString()}
				};
            await Request(apiName, parameters);
        }

        public Task<MyPlayerInfo> BuyForCoins()
        {
            const string apiName = "premium/buyForCoins";
            // Null parameters are passed, so the endpoint name alone selects the purchase, and the
            // reply is parsed as the updated player.
            return Request<MyPlayerInfo>(apiName, null);
        }
    }
}
