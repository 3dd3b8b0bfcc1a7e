// Stand-in for the WordHub game server: answers the client's form posts to api/<name>.ashx
// (007 Connect), keeps players, games, rounds, friends, leaderboard and coins in memory, and
// computes round seeds and answers from the word lists in words/.
//
// Start:  dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:5080   (that URL is the
// default); the apps reach it through GARDARIA_API_URL=http://127.0.0.1:5080/.
// Token:  the client sends form field UToken; a missing or unknown token on a call that needs one
// answers {"error":"noAuth",...}. Other refusals answer {"error":"user","message":"..."}.
// Social sign-in (loginFacebook / loginGoogle {accessToken}): any accessToken of the form
// "test-<id>" is accepted and identifies the social user <id> (one player per network and id,
// named <id> on first sign-in); anything else is refused. The Facebook and Google stand-ins issue
// such tokens. friendList/getWithSocial given fbToken/gpToken lists the players of that network.
// Pro: Prm is always 0; purchases and premium/buyForCoins are refused. premium/try sets the trial
// flag; each game/regTrialActivity during a trial costs a coin, and the trial ends at 0 coins.
// Points: the client is the authority (player/update GMPoints); rating is Elo, updated when a game
// ends. Random games are played against bots the server creates; a bot plays its round as soon as
// its human opponent has played the same round.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Gardaria.GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();
            var api = new Api(new Words(Path.Combine(AppContext.BaseDirectory, "words")));
            app.MapPost("/api/{**name}", (HttpContext http, string name) => api.Handle(http, name));
            app.Run();
        }
    }

    public partial class Api
    {
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = null,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
        };
        private static readonly int[] ScoreByLength = { 0, 0, 0, 2, 3, 5, 8, 13, 21, 34, 55, 89 };
        private static readonly string[] BotNames = { "Ada", "Ben", "Cleo", "Dan", "Eve", "Finn", "Gus", "Hana" };
        private const int StartCoins = 50;

        private readonly object _lock = new object();
        private readonly Random _random = new Random();
        private readonly Words _words;
        private readonly Dictionary<string, Func<Request, object>> _routes = new Dictionary<string, Func<Request, object>>();
        private readonly HashSet<string> _open = new HashSet<string> { "registration", "login", "loginFacebook", "loginGoogle", "logout", "initNotif", "wordhub/getOfflineWords", "wordhub/getSeed" };
        private readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();
        private readonly Dictionary<string, int> _tokens = new Dictionary<string, int>();
        private readonly Dictionary<int, Game> _games = new Dictionary<int, Game>();
        private readonly List<Invitation> _invitations = new List<Invitation>();
        private int _nextPlayerId = 1000, _nextGameId = 1;

        public class Request
        {
            public IFormCollection Form;
            public string UserAgent, Token;
            public Player Me;

            public string this[string key] => Form != null && Form.TryGetValue(key, out var v) ? v.ToString() : null;

            public int Int(string key, int fallback = 0) => int.TryParse(this[key], out var v) ? v : fallback;

            public int Required(string key)
            {
                Fail(!int.TryParse(this[key], out var v), "Missing field " + key);
                return v;
            }
        }

        public Api(Words words)
        {
            _words = words;
            _routes["registration"] = Register;
            _routes["login"] = Login;
            _routes["loginFacebook"] = r => SocialLogin(r, "fb");
            _routes["loginGoogle"] = r => SocialLogin(r, "gp");
            _routes["logout"] = r => { _tokens.Remove(r.Token ?? ""); return "true"; };
            _routes["initNotif"] = r => { if (r.Me != null) r.Me.PushToken = r["token"]; return ""; };
            _routes["player/getCurrent"] = r => MyJson(r.Me, r.Token);
            _routes["player/get"] = r => PlayerJson(Find(r.Required("Id")), r.Me);
            _routes["player/update"] = UpdatePlayer;
            _routes["player/find"] = FindPlayers;
            _routes["player/getRecent"] = r => r.Me.Recent.Select(id => PlayerJson(_players[id], r.Me)).ToArray();
            _routes["player/getTop"] = GetTop;
            _routes["player/getRatingChart"] = RatingChart;
            _routes["player/regInAppPurchase"] = r => throw new ApiError("The purchase receipt is not valid.");
            _routes["premium/buyForCoins"] = r => throw new ApiError("Pro can't be bought for coins.");
            _routes["premium/try"] = SetTrial;
            _routes["game/setLang"] = r => r.Me.Lang = r["lang"] ?? "";
            _routes["game/getGamesWithStat"] = r => GamesJson(r, true);
            _routes["game/getGames"] = r => GamesJson(r, false);
            _routes["game/getGame"] = r => GameJson(MyGame(r), r.Me);
            _routes["game/invite"] = Invite;
            _routes["game/declineInvite"] = DeclineInvite;
            _routes["game/regHint"] = r => (r.Me.Coins = Math.Max(0, r.Me.Coins - Math.Max(0, r.Int("count")))).ToString();
            _routes["game/regTrialActivity"] = TrialActivity;
            _routes["game/regShare"] = RegShare;
            _routes["game/setLevelStat"] = SetLevelStat;
            _routes["wordhub/startGame"] = StartGame;
            _routes["wordhub/startRound"] = StartRound;
            _routes["wordhub/endRound"] = EndRound;
            _routes["wordhub/endGame"] = EndGame;
            _routes["wordhub/getOfflineWords"] = r => _words.Levels(Lang(r["lang"]));
            _routes["wordhub/getSeed"] = GetSeed;
            _routes["wordhub/getLastRoundStat"] = LastRoundStat;
            _routes["friendList/getWithSocial"] = FriendsWithSocial;
            _routes["friendList/get"] = r => PlayerList(r.Me.Friends, r.Me);
            _routes["friendList/add"] = r => { r.Me.Friends.Add(Find(r.Required("userId")).Id); return PlayerList(r.Me.Friends, r.Me); };
            _routes["friendList/remove"] = r => { r.Me.Friends.Remove(r.Required("userId")); return PlayerList(r.Me.Friends, r.Me); };
            _routes["blackList/get"] = r => PlayerList(r.Me.Blocked, r.Me);
            _routes["blackList/add"] = r => { r.Me.Blocked.Add(Find(r.Required("userId")).Id); return PlayerList(r.Me.Blocked, r.Me); };
            _routes["blackList/remove"] = r => { r.Me.Blocked.Remove(r.Required("userId")); return PlayerList(r.Me.Blocked, r.Me); };
        }

        public async Task Handle(HttpContext http, string name)
        {
            string body;
            if (name == null || !name.EndsWith(".ashx") || !_routes.ContainsKey(name.Substring(0, name.Length - 5)))
            {
                http.Response.StatusCode = 404;
                body = Json(new { error = "user", message = "Unknown method " + name });
            }
            else
            {
                var request = new Request
                {
                    Form = http.Request.HasFormContentType ? await http.Request.ReadFormAsync() : null,
                    UserAgent = http.Request.Headers["Gardaria-UA"].ToString()
                };
                lock (_lock)
                {
                    body = Dispatch(name.Substring(0, name.Length - 5), request);
                }
            }
            http.Response.ContentType = body.StartsWith("{") || body.StartsWith("[") ? "application/json" : "text/plain";
            await http.Response.WriteAsync(body);
        }

        private string Dispatch(string name, Request request)
        {
            request.Token = request["UToken"];
            if (request.Token != null && _tokens.TryGetValue(request.Token, out var id))
            {
                request.Me = _players[id];
                request.Me.LastActivity = DateTime.UtcNow;
            }
            if (request.Me == null && !_open.Contains(name))
            {
                return Json(new { error = "noAuth", message = "Please sign in again." });
            }
            try
            {
                var result = _routes[name](request);
                return result as string ?? Json(result);
            }
            catch (ApiError e)
            {
                return Json(new { error = "user", message = e.Message });
            }
        }

        private static void Fail(bool failed, string message)
        {
            if (failed)
            {
                throw new ApiError(message);
            }
        }

        private static string Json(object value) => JsonSerializer.Serialize(value, JsonOptions);

        private string Lang(string lang)
        {
            Fail(!_words.Has(lang), "Language '" + lang + "' is not available.");
            return lang;
        }

        private Player Find(int id)
        {
            Fail(!_players.TryGetValue(id, out var player), "Player not found.");
            return player;
        }

        // ---- accounts ----

        private Player NewPlayer(string name, string uaLang)
        {
            return _players[_nextPlayerId] = new Player { Id = _nextPlayerId++, Name = name, Coins = StartCoins, Lang = _words.Has(uaLang) ? uaLang : "en" };
        }

        private object SignedIn(Player player)
        {
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = player.Id;
            return MyJson(player, token);
        }

        /// <summary>The language field of the user agent "X /3/{now}/{lang}/...".</summary>
        private static string UaLang(Request r) => (r.UserAgent ?? "").Split('/').Skip(3).FirstOrDefault();

        private object Register(Request r)
        {
            string email = r["email"]?.Trim(), psw = r["psw"], name = r["Name"]?.Trim();
            Fail(string.IsNullOrEmpty(email) || !email.Contains("@"), "Please enter a valid e-mail address.");
            Fail(string.IsNullOrEmpty(psw) || psw.Length < 5, "The password must have at least 5 characters.");
            Fail(string.IsNullOrEmpty(name) || name.Length < 2 || name.Length > 32, "The name must have 2 to 32 characters.");
            Fail(_players.Values.Any(p => string.Equals(p.Email, email, StringComparison.OrdinalIgnoreCase)), "This e-mail is already registered.");
            var player = NewPlayer(name, UaLang(r));
            (player.Email, player.Password) = (email, psw);
            return SignedIn(player);
        }

        private object Login(Request r)
        {
            var player = _players.Values.FirstOrDefault(p => !p.Bot && p.Email != null && string.Equals(p.Email, r["email"]?.Trim(), StringComparison.OrdinalIgnoreCase));
            Fail(player == null || player.Password != r["psw"], "Wrong e-mail or password.");
            return SignedIn(player);
        }

        private object SocialLogin(Request r, string network)
        {
            var accessToken = r["accessToken"] ?? "";
            Fail(!accessToken.StartsWith("test-") || accessToken.Length == 5, "The " + (network == "fb" ? "Facebook" : "Google") + " sign-in was not accepted.");
            var social = network + ":" + accessToken.Substring(5);
            var player = _players.Values.FirstOrDefault(p => p.Social == social) ?? NewPlayer(accessToken.Substring(5), UaLang(r));
            player.Social = social;
            return SignedIn(player);
        }

        private object SetTrial(Request r)
        {
            var on = r["on"] == "1";
            Fail(on && r.Me.Coins < 1, "You need coins to try Pro.");
            r.Me.Trial = on;
            return MyJson(r.Me, null);
        }

        private object TrialActivity(Request r)
        {
            if (r.Me.Trial)
            {
                r.Me.Coins = Math.Max(0, r.Me.Coins - 1);
                r.Me.Trial = r.Me.Coins > 0;
            }
            return "";
        }

        private object RegShare(Request r)
        {
            var flag = (byte)(r["socialNetwork"] switch { "FB" => 2, "GP" => 4, "TW" => 16, "VK" => 32, _ => 0 });
            if (flag != 0 && (r.Me.ShareStatus & flag) == 0)
            {
                r.Me.ShareStatus |= flag;
                r.Me.Coins += 10;
            }
            return r.Me.ShareStatus.ToString();
        }

        private object UpdatePlayer(Request r)
        {
            var me = r.Me;
            var points = r.Int("GMPoints", -1);
            if (points >= 0)
            {
                me.PointsLog.Add(new KeyValuePair<DateTime, int>(DateTime.UtcNow, points - me.Points));
                me.Points = points;
            }
            if (!string.IsNullOrEmpty(r["GMStat"]))
            {
                try
                {
                    using var doc = JsonDocument.Parse(r["GMStat"]);
                    foreach (var prop in doc.RootElement.EnumerateObject().Where(p => p.Value.ValueKind == JsonValueKind.Number))
                    {
                        var value = prop.Value.GetInt32();
                        me.Stat[prop.Name] = prop.Name == "achievements" ? me.GetStat(prop.Name) | value : Math.Max(me.GetStat(prop.Name), value);
                    }
                }
                catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException)
                {
                    throw new ApiError("GMStat is not valid.");
                }
            }
            return MyJson(me, null);
        }

        private object SetLevelStat(Request r)
        {
            var lang = r["lang"] ?? r.Me.Lang;
            var level = Math.Clamp(r.Int("level", 1), 1, Words.LevelCount);
            var stat = LevelStat(r.Me, lang, level);
            var sent = new[] { r.Int("untimedGamesPlayed"), r.Int("untimedAnswersFound"), r.Int("timedGamesPlayed"), r.Int("timedAnswersFound") };
            for (int i = 0; i < 4; i++)
            {
                stat[i] = Math.Max(stat[i], sent[i]);
            }
            r.Me.CurrentLevel[lang] = level;
            return "";
        }

        private static int[] LevelStat(Player player, string lang, int level)
        {
            var key = lang + ":" + level;
            return player.LevelStats.TryGetValue(key, out var stat) ? stat : player.LevelStats[key] = new int[4];
        }
    }
}
