// Stand-in for the WordHub game server's games, lists and storage: two-player games of three
// rounds, bots, invitations, friends, leaderboards, offline rounds, the JSON shapes the 007
// Response classes read, and the in-memory records (players, games, rounds, invitations).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Gardaria.GameServer
{
    public partial class Api
    {
        // ---- replies ----

        private Dictionary<string, object> PlayerJson(Player p, Player viewer)
        {
            var circle = viewer == null ? null : viewer.Friends.Where(_players.ContainsKey).Select(id => _players[id]).Append(viewer).OrderByDescending(x => x.Rating).ToList();
            return new Dictionary<string, object>
            {
                ["Id"] = p.Id, ["Name"] = p.Name, ["AvaNum"] = 0, ["GMRank"] = 1 + _players.Values.Count(x => x.Rating > p.Rating),
                ["Rating"] = p.Rating, ["BestRating"] = p.BestRating, ["GMPoints"] = p.Points, ["GMStat"] = Json(p.Stat),
                ["FriendRank"] = circle != null && (p == viewer || viewer.Friends.Contains(p.Id)) ? circle.IndexOf(p) + 1 : 0,
                ["IsFriend"] = viewer != null && viewer.Friends.Contains(p.Id), ["IsBlocked"] = viewer != null && viewer.Blocked.Contains(p.Id),
                ["IsInvited"] = viewer != null && _invitations.Any(i => i.From == viewer.Id && i.To == p.Id), ["PreferredGameLang"] = p.Lang
            };
        }

        private Dictionary<string, object> MyJson(Player p, string token)
        {
            var json = PlayerJson(p, p);
            if (token != null)
            {
                json["Token"] = token;
            }
            // Prm stays 0: this server never makes a player pro. Levels above 1 would need a purchase.
            json["Coins"] = p.Coins;
            json["Prm"] = 0;
            json["PrmTry"] = p.Trial;
            json["CurrentLevel"] = p.CurrentLevel.TryGetValue(p.Lang, out var level) ? level : 1;
            json["AvailableLevel"] = 1;
            json["ShareStatus"] = (int)p.ShareStatus;
            return json;
        }

        private object[] PlayerList(IEnumerable<int> ids, Player viewer)
        {
            return ids.Where(_players.ContainsKey).Select(id => (object)PlayerJson(_players[id], viewer)).ToArray();
        }

        private object GameJson(Game g, Player viewer)
        {
            int me = g.Side(viewer.Id), op = 1 - me;
            return new
            {
                GameId = g.Id, Opponent = PlayerJson(_players[g.Players[op]], viewer), MyRoundNum = g.Done[me] + 1, OppRoundNum = g.Done[op] + 1,
                g.WinnerId, g.Created, g.Finished, g.Status, g.Lang,
                Rounds = g.Rounds.Select(r => new
                {
                    MyResult = r?.Results[me], OpponentResult = r?.Results[op],
                    SeedWord = r == null ? null : new { SEEDWORD = r.Seed, r.ScrambledWord, r.Answers }
                }).ToArray(),
                Data = Json(new { rounds = g.Rounds.Where(r => r != null).Select(r => new { seed = r.Seed, scrambled = r.ScrambledWord, answersCount = r.Answers.Length, seedId = r.SeedId }) })
            };
        }

        private object GamesJson(Request r, bool withStat)
        {
            var me = r.Me;
            var mine = _games.Values.Where(g => g.Side(me.Id) >= 0).ToList();
            var finished = mine.Where(g => g.Finished != null).ToList();
            int fromId = r.Int("fromId"), limit = r.Int("limit", 100);
            var games = mine.Where(g => fromId <= 0 || g.Id < fromId).OrderBy(g => g.Finished == null ? 0 : 1)
                .ThenByDescending(g => g.Finished ?? g.Created).Take(Math.Max(0, limit)).Select(g => GameJson(g, me)).ToArray();
            var invites = _invitations.Where(i => (i.From == me.Id || i.To == me.Id) && !me.Blocked.Contains(i.From)).Select(i => new
            {
                Opponent = PlayerJson(_players[i.From == me.Id ? i.To : i.From], me), i.Created, Outgoing = i.From == me.Id, i.Lang
            }).ToArray();
            var levels = me.LevelStats.Where(s => s.Key.StartsWith(me.Lang + ":")).Select(s => new
            {
                levelPack = int.Parse(s.Key.Substring(me.Lang.Length + 1)), untimedGamesPlayed = s.Value[0], untimedAnswersFound = s.Value[1],
                timedGamesPlayed = s.Value[2], timedAnswersFound = s.Value[3]
            }).ToArray();
            var json = new Dictionary<string, object>
            {
                ["WinCnt"] = finished.Count(g => g.WinnerId == me.Id), ["DrawCnt"] = finished.Count(g => g.WinnerId == 0), ["GamesCnt"] = finished.Count,
                ["APIVer"] = "3", ["Games"] = games, ["Invites"] = invites, ["LevelsStat"] = levels
            };
            if (withStat)
            {
                // No "Friends" here: 007 WordHubFriends has no constructor Json.NET can fill.
                json["RoundsCnt"] = mine.Sum(g => g.Done[g.Side(me.Id)]);
                if (me.LastRandomGame != null)
                {
                    json["RndGameCreated"] = me.LastRandomGame.Value;
                    json["RndGameCreatedDelta"] = (int)Math.Min(int.MaxValue, (DateTime.UtcNow - me.LastRandomGame.Value).TotalMilliseconds);
                }
                if (me.LastRound.TryGetValue(me.Lang + ":1", out var saved) && !saved.Finished)
                {
                    json["SavedGame"] = new { found = saved.Found.Length, total = saved.Total, created = saved.Time };
                }
            }
            return json;
        }

        // ---- games ----

        private Game MyGame(Request r)
        {
            Fail(!_games.TryGetValue(r.Required("gameId"), out var game) || game.Side(r.Me.Id) < 0, "Game not found.");
            return game;
        }

        private Player NewBot(string lang)
        {
            var count = _players.Values.Count(p => p.Bot);
            var bot = NewPlayer(BotNames[count % BotNames.Length] + " Bot" + (count < BotNames.Length ? "" : " " + (count + 1)), lang);
            (bot.Bot, bot.Skill) = (true, 0.2 + _random.NextDouble() * 0.35);
            return bot;
        }

        private Game NewGame(Player a, Player b, string lang)
        {
            var game = _games[_nextGameId] = new Game { Id = _nextGameId++, Lang = lang, Players = new[] { a.Id, b.Id } };
            _invitations.RemoveAll(i => (i.From == a.Id && i.To == b.Id) || (i.From == b.Id && i.To == a.Id));
            foreach (var (x, y) in new[] { (a, b), (b, a) })
            {
                x.Recent.Remove(y.Id);
                x.Recent.Insert(0, y.Id);
                x.Recent.RemoveRange(Math.Min(20, x.Recent.Count), Math.Max(0, x.Recent.Count - 20));
            }
            return game;
        }

        private object StartGame(Request r)
        {
            var me = r.Me;
            var lang = Lang(r["lang"] ?? me.Lang);
            Game game;
            if (r["opId"] == null)
            {
                var busy = _games.Values.Where(g => g.Finished == null && g.Side(me.Id) >= 0).SelectMany(g => g.Players).ToHashSet();
                var bot = _players.Values.FirstOrDefault(p => p.Bot && !busy.Contains(p.Id)) ?? NewBot(lang);
                game = NewGame(me, bot, lang);
                me.LastRandomGame = DateTime.UtcNow;
            }
            else
            {
                var op = Find(r.Required("opId"));
                Fail(op == me, "You can't play against yourself.");
                Fail(op.Blocked.Contains(me.Id), op.Name + " doesn't accept games from you.");
                game = _games.Values.FirstOrDefault(g => g.Finished == null && g.Lang == lang && g.Side(me.Id) >= 0 && g.Side(op.Id) >= 0) ?? NewGame(me, op, lang);
            }
            return new { game = GameJson(game, me), player = MyJson(me, null) };
        }

        private object Invite(Request r)
        {
            var me = r.Me;
            var op = Find(r.Required("opId"));
            var lang = Lang(r["lang"] ?? me.Lang);
            Fail(op == me || op.Blocked.Contains(me.Id), "This player can't be invited.");
            if (op.Bot)
            {
                // A bot accepts at once.
                NewGame(op, me, lang);
            }
            else if (!_invitations.Any(i => i.From == me.Id && i.To == op.Id))
            {
                _invitations.Add(new Invitation { From = me.Id, To = op.Id, Lang = lang });
            }
            return "true";
        }

        private object DeclineInvite(Request r)
        {
            var opId = r.Required("opId");
            _invitations.RemoveAll(i => i.From == opId && i.To == r.Me.Id);
            return GamesJson(r, false);
        }

        private Round EnsureRound(Game g, int index)
        {
            if (g.Rounds[index] == null)
            {
                var seed = _words.RandomSeed(g.Lang, _random);
                var letters = seed.OrderBy(c => _random.Next()).ToArray();
                g.Rounds[index] = new Round { Seed = seed, ScrambledWord = new string(letters), Answers = _words.Answers(g.Lang, seed), SeedId = _words.IdOf(g.Lang, seed) };
            }
            return g.Rounds[index];
        }

        private int NextRound(Game g, int side)
        {
            Fail(g.Finished != null || g.Done[side] >= 3, "This game is over.");
            Fail(g.Done[side] > g.Done[1 - side], "Wait for your opponent to play the round.");
            return g.Done[side];
        }

        private object StartRound(Request r)
        {
            var game = MyGame(r);
            var round = EnsureRound(game, NextRound(game, game.Side(r.Me.Id)));
            return new { game = GameJson(game, r.Me), seed = round.Answers };
        }

        private object EndRound(Request r)
        {
            var game = MyGame(r);
            var side = game.Side(r.Me.Id);
            var index = NextRound(game, side);
            var round = game.Rounds[index];
            Fail(round == null || (r.Int("round") > 0 && r.Int("round") != index + 1), "Round " + r["round"] + " can't be ended now.");
            var words = new List<string>();
            string hints = "null";
            try
            {
                using var doc = JsonDocument.Parse(r["result"] ?? "{}");
                if (doc.RootElement.TryGetProperty("answersFoundByUser", out var found) && found.ValueKind == JsonValueKind.Array)
                {
                    words = found.EnumerateArray().Where(w => w.ValueKind == JsonValueKind.String).Select(w => w.GetString().ToLowerInvariant()).ToList();
                }
                hints = doc.RootElement.TryGetProperty("hintUse", out var hintUse) ? hintUse.GetRawText() : hints;
            }
            catch (JsonException)
            {
                throw new ApiError("The round result is not valid.");
            }
            Play(game, side, words.Where(round.Answers.Contains).Distinct().ToList(), hints);
            var other = _players[game.Players[1 - side]];
            if (other.Bot && game.Done[1 - side] < game.Done[side])
            {
                Play(game, 1 - side, round.Answers.Where(w => _random.NextDouble() < other.Skill).ToList(), "null");
            }
            return new { game = GameJson(game, r.Me), player = MyJson(r.Me, null) };
        }

        /// <summary>
        /// Records one side's round: the score is the sum over valid words of the client's timed
        /// table (by length), then the game ends once both sides played three rounds.
        /// </summary>
        private void Play(Game g, int side, List<string> words, string hintsJson)
        {
            var round = g.Rounds[g.Done[side]];
            var player = _players[g.Players[side]];
            var score = words.Sum(w => ScoreByLength[Math.Min(w.Length, ScoreByLength.Length - 1)]);
            round.Results[side] = "{\"answersFoundByUser\":" + Json(words) + ",\"roundScore\":" + score + ",\"hintUse\":" + hintsJson + "}";
            (round.Scores[side], round.WordCounts[side]) = (score, words.Count);
            g.Done[side]++;
            player.MaxStat("highestRoundScore", score);
            player.MaxStat("highestRoundWordCount", words.Count);
            // Achievements: FindSeedWord 2, FindAllWords 4 (WinGame 1 in Finish).
            player.AddStat("numSeedwordsFound", words.Contains(round.Seed) ? 1 : 0);
            player.Stat["achievements"] = player.GetStat("achievements") | (words.Contains(round.Seed) ? 2 : 0) | (words.Count == round.Answers.Length ? 4 : 0);
            if (g.Done[0] == 3 && g.Done[1] == 3)
            {
                var totals = new[] { g.Rounds.Sum(x => x.Scores[0]), g.Rounds.Sum(x => x.Scores[1]) };
                Finish(g, totals[0] == totals[1] ? -1 : totals[0] > totals[1] ? 0 : 1, 0);
            }
        }

        private void Finish(Game g, int winnerSide, int status)
        {
            (g.Finished, g.Status, g.WinnerId) = (DateTime.UtcNow, status, winnerSide < 0 ? 0 : g.Players[winnerSide]);
            Player a = _players[g.Players[0]], b = _players[g.Players[1]];
            var expected = 1 / (1 + Math.Pow(10, (b.Rating - a.Rating) / 400.0));
            var delta = (int)Math.Round(32 * ((winnerSide < 0 ? 0.5 : winnerSide == 0 ? 1 : 0) - expected));
            a.SetRating(a.Rating + delta);
            b.SetRating(b.Rating - delta);
            for (int side = 0; side < 2; side++)
            {
                var player = _players[g.Players[side]];
                player.AddStat("numGames", 1);
                player.AddStat("numWins", side == winnerSide ? 1 : 0);
                player.Stat["achievements"] = player.GetStat("achievements") | (side == winnerSide ? 1 : 0);
                player.MaxStat("highestGameScore", g.Rounds.Sum(x => x?.Scores[side] ?? 0));
                player.MaxStat("highestGameWordCount", g.Rounds.Sum(x => x?.WordCounts[side] ?? 0));
            }
        }

        /// <summary>
        /// With gameId: give up that game (answers the game). Otherwise: an offline round upload
        /// (answers the text null).
        /// </summary>
        private object EndGame(Request r)
        {
            if (r["gameId"] != null)
            {
                var game = MyGame(r);
                if (game.Finished == null)
                {
                    Finish(game, 1 - game.Side(r.Me.Id), 1);
                }
                return GameJson(game, r.Me);
            }
            var lang = Lang(r["lang"] ?? "en");
            var seed = r["seed"]?.ToLowerInvariant();
            Fail(string.IsNullOrEmpty(seed), "Missing field seed.");
            var untimed = r["timed"] == null;
            var offline = new OfflineRound
            {
                Seed = seed, Lang = lang, Found = (r["wordsFound"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries),
                Total = r.Int("wordsTotal"), Finished = r["finished"] == "1"
            };
            r.Me.LastRound[lang + ":" + (untimed ? 1 : 0)] = offline;
            var level = Array.FindIndex(_words.Levels(lang), l => l.Any(e => e[0] == seed)) + 1;
            if (offline.Finished && level > 0)
            {
                var stat = LevelStat(r.Me, lang, level);
                stat[untimed ? 0 : 2]++;
                stat[untimed ? 1 : 3] += offline.Found.Length;
                r.Me.CurrentLevel[lang] = level;
            }
            return "null";
        }

        private object LastRoundStat(Request r)
        {
            var key = Lang(r["lang"] ?? r.Me.Lang) + ":" + (r["untimed"] == "1" ? 1 : 0);
            if (!r.Me.LastRound.TryGetValue(key, out var last) || last.Finished != (r["finished"] == "1"))
            {
                return "null";
            }
            return new { seed = last.Seed, wordsTotal = last.Total, wordsFound = last.Found, lang = last.Lang };
        }

        private object GetSeed(Request r)
        {
            var lang = Lang(r["lang"] ?? "en");
            var word = (r["word"] ?? "").Trim().ToLowerInvariant();
            Fail(word.Length == 0, "Missing field word.");
            return new Dictionary<string, string[]> { [word] = _words.Answers(lang, word) };
        }

        // ---- players and lists ----

        private object FindPlayers(Request r)
        {
            var name = (r["Name"] ?? "").Trim();
            var found = _players.Values.Where(p => p != r.Me && name.Length > 0 && p.Name.Contains(name, StringComparison.OrdinalIgnoreCase)).Take(50).ToList();
            Fail(found.Count == 0, "No players found.");
            return PlayerList(found.Select(p => p.Id), r.Me);
        }

        private object FriendsWithSocial(Request r)
        {
            var me = r.Me;
            var search = r["search"]?.Trim();
            IEnumerable<Player> list;
            if (!string.IsNullOrEmpty(search))
            {
                list = _players.Values.Where(p => p != me && !p.Bot && !p.Blocked.Contains(me.Id) && p.Name.Contains(search, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(p => me.Friends.Contains(p.Id) ? 0 : 1).ThenBy(p => p.Name);
            }
            else
            {
                var networks = new[] { r["fbToken"] != null ? "fb:" : null, r["gpToken"] != null ? "gp:" : null }.Where(n => n != null).ToArray();
                list = _players.Values.Where(p => p != me && (me.Friends.Contains(p.Id) || (p.Social != null && networks.Any(p.Social.StartsWith))))
                    .OrderByDescending(p => p.LastActivity);
            }
            int page = Math.Max(0, r.Int("page")), count = Math.Clamp(r.Int("count", 20), 1, 100);
            return list.Skip(page * count).Take(count).Select(p => new
            {
                player = PlayerJson(p, me),
                social = p.Social == null ? null : new
                {
                    facebook = p.Social.StartsWith("fb:") ? new { id = p.Social.Substring(3), globalId = p.Social.Substring(3), isPlayer = true } : null,
                    google = p.Social.StartsWith("gp:") ? new { id = p.Social.Substring(3), globalId = p.Social.Substring(3), isPlayer = true } : null
                },
                lastActivity = p.LastActivity
            }).ToArray();
        }

        /// <summary>
        /// type 0 rating, 1 points, 2 points of the last 24 hours, 3 of the last 14 days. fromIndex is
        /// a 1-based rank; without it the page is centred on the caller.
        /// </summary>
        private object GetTop(Request r)
        {
            var me = r.Me;
            var type = r.Int("type");
            Func<Player, int> value = type switch
            {
                0 => p => p.Rating,
                1 => p => p.Points,
                _ => p => p.PointsLog.Where(x => x.Key > DateTime.UtcNow.AddDays(type == 2 ? -1 : -14)).Sum(x => x.Value)
            };
            var ranked = _players.Values.Where(p => r["friends"] != "1" || p == me || me.Friends.Contains(p.Id))
                .OrderByDescending(value).ThenBy(p => p.Id).ToList();
            var count = Math.Clamp(r.Int("count", 25), 1, 100);
            var start = r["fromIndex"] != null ? Math.Max(0, r.Int("fromIndex", 1) - 1) : Math.Max(0, ranked.IndexOf(me) - count / 2);
            return ranked.Skip(start).Take(count).Select((p, i) =>
            {
                var json = PlayerJson(p, me);
                json["ListValue"] = value(p);
                json["ListRank"] = start + i + 1;
                json["Index"] = start + i;
                return json;
            }).ToArray();
        }

        private object RatingChart(Request r)
        {
            var start = r.Me.Created.Date > DateTime.UtcNow.Date.AddDays(-29) ? r.Me.Created.Date : DateTime.UtcNow.Date.AddDays(-29);
            var days = (int)(DateTime.UtcNow.Date - start).TotalDays + 1;
            var ratings = Enumerable.Range(0, days).Select(d => r.Me.RatingByDay.Where(x => x.Key <= start.AddDays(d)).Select(x => x.Value).DefaultIfEmpty(1200).Last()).ToArray();
            return new { StartDate = start, Rating = ratings };
        }
    }

    public class Player
    {
        public int Id;
        public string Name, Email, Password, Social, Lang = "en", PushToken;
        public bool Bot, Trial;
        public double Skill;
        public int Coins, Points, Rating = 1200, BestRating = 1200;
        public byte ShareStatus;
        public DateTime Created = DateTime.UtcNow, LastActivity = DateTime.UtcNow;
        public DateTime? LastRandomGame;
        /// <summary>GMStat: the client's Statistics field names, achievements as flags.</summary>
        public Dictionary<string, int> Stat = new Dictionary<string, int>();
        public HashSet<int> Friends = new HashSet<int>(), Blocked = new HashSet<int>();
        public List<int> Recent = new List<int>();
        public List<KeyValuePair<DateTime, int>> PointsLog = new List<KeyValuePair<DateTime, int>>();
        public SortedDictionary<DateTime, int> RatingByDay = new SortedDictionary<DateTime, int>();
        public Dictionary<string, int> CurrentLevel = new Dictionary<string, int>();
        /// <summary>"lang:level" -> untimed played, untimed found, timed played, timed found.</summary>
        public Dictionary<string, int[]> LevelStats = new Dictionary<string, int[]>();
        /// <summary>"lang:untimed" -> the last offline round uploaded.</summary>
        public Dictionary<string, OfflineRound> LastRound = new Dictionary<string, OfflineRound>();

        public int GetStat(string key) => Stat.TryGetValue(key, out var v) ? v : 0;

        public void MaxStat(string key, int value) => Stat[key] = Math.Max(GetStat(key), value);

        public void AddStat(string key, int value) => Stat[key] = GetStat(key) + value;

        public void SetRating(int rating)
        {
            Rating = rating;
            BestRating = Math.Max(BestRating, rating);
            RatingByDay[DateTime.UtcNow.Date] = rating;
        }
    }

    public class OfflineRound
    {
        public string Seed, Lang;
        public string[] Found;
        public int Total;
        public bool Finished;
        public DateTime Time = DateTime.UtcNow;
    }

    public class Round
    {
        public string Seed, ScrambledWord;
        public string[] Answers;
        public int SeedId;
        /// <summary>Per side: the RoundResult JSON (answersFoundByUser, roundScore, hintUse), or null.</summary>
        public string[] Results = new string[2];
        public int[] Scores = new int[2];
        public int[] WordCounts = new int[2];
    }

    public class Game
    {
        public int Id, Status, WinnerId;
        public int[] Players;
        public string Lang;
        public DateTime Created = DateTime.UtcNow;
        public DateTime? Finished;
        public Round[] Rounds = new Round[3];
        /// <summary>Per side: rounds finished.</summary>
        public int[] Done = new int[2];

        public int Side(int playerId) => Players[0] == playerId ? 0 : Players[1] == playerId ? 1 : -1;
    }

    public class Invitation
    {
        public int From, To;
        public string Lang;
        public DateTime Created = DateTime.UtcNow;
    }

    /// <summary>A "user" error: the client shows its message.</summary>
    public class ApiError : Exception
    {
        public ApiError(string message) : base(message)
        {
        }
    }
}
