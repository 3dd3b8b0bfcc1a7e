/*
 * Drives the core sign-in, coin, point, game, word-archive, settings and page-link logic against a
 * scripted server that records each call with its form fields and answers with replies set per
 * test. InitializeAsync resets shared state and disposes the current app environment before every
 * test, so stored values and the signed-in player do not carry over between tests. Tests set a
 * reply, act through the auth manager, player data, game manager or word archive, then read the
 * recorded call back and check both the sent fields and the resulting state. Effects that finish
 * in the background are waited for with Until rather than checked at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Core.Messages;
using Gardaria.Games.WordHub.Connect.Connect;
using TinyIoC;
using Xunit;
using static Gardaria.Tests.Platform;

namespace Gardaria.Tests
{
    public class CoreTests : IAsyncLifetime
    {
        /// <summary>
        /// Runs before each test through xUnit's IAsyncLifetime: Reset is awaited first, then the
        /// current AppEnvironment is disposed, so each test starts from what those two leave rather
        /// than from the previous test's state.
        /// </summary>
        public async Task InitializeAsync()
        {
            await Reset();
            AppEnvironment.Current.Dispose();
        }

        /// <summary>
        /// Nothing to tear down here: cleanup happens at the start of the next test instead.
        /// </summary>
        public Task DisposeAsync() => Task.CompletedTask;

        /// <summary>
        /// Shared sign-in step: sets the login reply to a player with the given id, coin count and
        /// premium value, then signs in with fixed credentials and fails the test unless SignIn
        /// returns true. The session token seen later is "tok" plus the id, so id 7 gives tok7.
        /// </summary>
        private static async Task SignIn(int id, int coins = 50, int premium = 0)
        {
            Server.Reply("login", Player(id, "Ann", coins, premium));
            Assert.True(await Auth.SignIn("ann@example.com", "secret"));
        }

        [Fact]
        public async Task EmailLogIn_SignsThePlayerInAndSendsItsTokenAfterwards()
        {
            // status stays null unless the message arrives; the subscription is disposed right
            // after sign-in so later messages cannot overwrite it.
            AuthorizationManager.AuthorizationStatus status = null;
            var token = TinyIoCContainer.Messenger.Subscribe<SignInCompletedMessage>(m => status = m.Content);
            await SignIn(7);
            token.Dispose();

            var login = Server.Last("login");
            Assert.Equal("ann@example.com", login.Form["email"]);
            Assert.Equal("secret", login.Form["psw"]);
            Assert.StartsWith("X /3/", login.UserAgent);
            Assert.Equal(7, Auth.CurrentPlayerInfo.Id);
            Assert.True(status.Success);
            Assert.Equal("tok7", status.Token);

            // Once signed in, later calls carry the session token as UToken; the language call is
            // used to check that.
            Server.Reply("game/setLang", "de");
            Assert.True(await Auth.SetPrefferedLang("de"));
            Assert.Equal("tok7", Server.Last("game/setLang").Form["UToken"]);
            Assert.Equal("de", Server.Last("game/setLang").Form["lang"]);
        }

        [Fact]
        public async Task EmailLogIn_WrongPasswordOrNoServer_LeavesNoPlayer()
        {
            // An error object in the reply makes SignIn return false, and the message carries the
            // server's text as Error with IsUserError set.
            Server.Reply("login", "{\"error\":\"user\",\"message\":\"Wrong password\"}");
            AuthorizationManager.AuthorizationStatus status = null;
            var token = TinyIoCContainer.Messenger.Subscribe<SignInCompletedMessage>(m => status = m.Content);
            Assert.False(await Auth.SignIn("ann@example.com", "bad"));
            Assert.Equal("Wrong password", status.Error);
            Assert.True(status.IsUserError);

            // Pointing the API URL at an address where the test expects no server makes the second
            // attempt fail to connect; the old value is restored in finally so later tests keep
            // theirs. The subscription is still live, so status now reports NoInternet.
            var url = System.Environment.GetEnvironmentVariable("GARDARIA_API_URL");
            System.Environment.SetEnvironmentVariable("GARDARIA_API_URL", "http://127.0.0.1:9/");
            try { Assert.False(await Auth.SignIn("ann@example.com", "secret")); }
            finally { System.Environment.SetEnvironmentVariable("GARDARIA_API_URL", url); }
            token.Dispose();
            Assert.True(status.NoInternet);
            Assert.Null(Auth.CurrentPlayerInfo);
        }

        [Fact]
        public async Task Register_CreatesTheAccountAndSignsIn()
        {
            Server.Reply("registration", Player(9, "Bob"));
            Assert.True(await Auth.RegisterAsync("Bob", "bob@example.com", "pw"));
            var call = Server.Last("registration");
            // The three registration fields are compared in one array so a mix-up between them
            // shows in a single failure.
            Assert.Equal(new[] { "Bob", "bob@example.com", "pw" }, new[] { call.Form["Name"], call.Form["email"], call.Form["psw"] });
            Assert.Equal("Bob", Auth.CurrentPlayerInfo.Name);
        }

        [Fact]
        public async Task SignOut_LogsOutOnTheServerAndSendsNoTokenAfterwards()
        {
            await SignIn(7);
            // The logout call still carries the token of the session being ended.
            Server.Reply("logout", "true");
            await Auth.SignOut();
            Assert.Equal("tok7", Server.Last("logout").Form["UToken"]);
            Assert.Null(Auth.CurrentPlayerInfo);

            // ForceLogout sends the token it is given, not the one of the session that was just
            // ended.
            Assert.True(await Auth.ForceLogout("stale"));
            Assert.Equal("stale", Server.Last("logout").Form["UToken"]);
            // With no one signed in, a later word request carries no UToken field at all rather
            // than an empty one.
            await TinyIoCContainer.Current.Resolve<WordHubGaming>().GetOfflineWords("en");
            Assert.False(Server.Last("wordhub/getOfflineWords").Form.ContainsKey("UToken"));
        }

        [Fact]
        public async Task RejectedToken_ForcesASignOut()
        {
            await SignIn(7);
            // A noAuth error from the trial request signs the player out; this happens in the
            // background, hence Until.
            Server.Reply("premium/try", "{\"error\":\"noAuth\"}");
            await Auth.SetTrial(true);
            await Until(() => Auth.CurrentPlayerInfo == null);
        }

        [Fact]
        public async Task Coins_AnonymousPlayerIsCappedAtTwentyAndSpendsLocally()
        {
            // Anonymous coins live only in storage: a stored 35 reads back as 20. Spending 5
            // leaves 15; spending 100, more than is held, still leaves 15 rather than going
            // negative, and no regHint call is made.
            Storage.PutInt(StorageKeys.AnonymousCoins, 35);
            var data = AppEnvironment.PlayerData;
            Assert.Equal(20, data.Coins);
            data.SpendCoins(5);
            data.SpendCoins(100);
            Assert.Equal(15, data.Coins);
            Assert.Equal(15, Storage.GetInt(StorageKeys.AnonymousCoins));
            Assert.DoesNotContain(Server.Calls, c => c.Api == "game/regHint");
        }

        [Fact]
        public async Task Coins_SignedInPlayerCommitsSpentCoinsToTheServer()
        {
            // data.Coins is filled in the background after sign-in, hence the first Until. Spends
            // show at once (30 - 1 = 29), while the last regHint call carries count 3, the sum of
            // both spends. The server's answer 27 then replaces both coin counts, and the
            // per-player uncommitted counter, keyed with id 7, is back to 0.
            await SignIn(7, coins: 30);
            var data = AppEnvironment.PlayerData;
            await Until(() => data.Coins == 30);
            Server.Reply("game/regHint", "27");
            data.SpendCoins(1);
            Assert.Equal(29, data.Coins);
            data.SpendCoins(2);
            await Until(() => Server.Last("game/regHint") != null);
            Assert.Equal("3", Server.Last("game/regHint").Form["count"]);
            await Until(() => Auth.CurrentPlayerInfo.Coins == 27);
            await Until(() => data.Coins == 27);
            Assert.Equal(0, Storage.GetInt(string.Format(StorageKeys.UncommittedCoins, 7)));
        }

        [Fact]
        public async Task Points_AfterAFailedSyncTheNextSyncSendsEachPointOnce()
        {
            // The player JSON gets 10 points and an empty stat by splicing fields in after its
            // opening brace.
            var player = Player(7, "Ann").Replace("{", "{\"GMPoints\":10,\"GMStat\":\"{}\",");
            Server.Reply("login", player);
            Assert.True(await Auth.SignIn("ann@example.com", "secret"));
            // The first update of 5 points returns false, yet the player's points already read 15
            // (10 + 5).
            Assert.False(await Infrastructure.GameManager.UpdateCurrentPlayer(5));
            Assert.Equal(15, Auth.CurrentPlayerInfo.Points);

            // For the retry, the update reply echoes the GMPoints it was sent by replacing the 10.
            // Adding 3 sends 18 = 10 + 5 + 3, so the failed 5 is sent once with the new 3, neither
            // lost nor doubled.
            Server.Reply("player/get", player);
            Server.Replies["player/update"] = c => player.Replace("10", c.Form["GMPoints"]);
            Assert.True(await Infrastructure.GameManager.UpdateCurrentPlayer(3));
            Assert.Equal("18", Server.Last("player/update").Form["GMPoints"]);
            Assert.Equal(18, Auth.CurrentPlayerInfo.Points);
        }

        [Fact]
        public async Task Games_AnArchivedRoundWithNoWordsFoundStillEndsTheUpdate()
        {
            await SignIn(7);
            // An archived offline round (seed "stone", 3 answers) is stored with its flag set;
            // UpdateGames must still end it on the server with that seed, even though endGame
            // answers null.
            Storage.Put("OfflineGameArchive", new List<OfflineGameArchive.OfflineGame> { new OfflineGameArchive.OfflineGame { SeedWord = "stone", Answers = 3, Lang = "en" } });
            Storage.PutBool("HasOfflineGameArchive", true);
            Server.Reply("wordhub/endGame", "null");
            Server.Reply("wordhub/getLastRoundStat", "{\"wordsTotal\":3}");
            SavedGame saved = null;
            // Events whose info is not a GameInfosWithStat, or that carry no saved game, leave
            // saved as it was.
            Infrastructure.GameManager.GamesUpdated += (s, e) => saved = (e.GameInfos as GameInfosWithStat)?.SavedGame ?? saved;
            await Infrastructure.GameManager.UpdateGames(new GameInfosWithStat());
            await Until(() => saved != null);
            // Found is 0 because no words were found; Total is 3, taken from the round stat's
            // wordsTotal.
            Assert.Equal((0, 3), (saved.Found, saved.Total));
            Assert.Equal("stone", Server.Last("wordhub/endGame").Form["seed"]);
        }

        [Fact]
        public async Task Pro_APremiumCodeThatDoesNotFitThePlayerLeavesHimNotPro()
        {
            // Coins reading 50 shows the player data has loaded; only then is IsPro checked for
            // the premium value given at sign-in.
            await SignIn(7, premium: 1234);
            var data = AppEnvironment.PlayerData;
            await Until(() => data.Coins == 50);
            Assert.False(data.IsPro);
        }

        [Fact]
        public async Task WordArchive_LoadsLevelsOnceAndFetchesMissingAnswers()
        {
            // The reply is a list of levels, each a list of words, each word given with its
            // answers. Level 1, index 1 is the second word of the first level, so levels count
            // from 1 and words from 0; index 2 in level 1 is past its two words and gives null.
            Server.Reply("wordhub/getOfflineWords", "[[[\"stone\",\"note\",\"tone\"],[\"heart\",\"earth\",\"hate\"]],[[\"planet\",\"plane\",\"plant\"]]]");
            var archive = new WordArchive();
            var word = await archive.GetOfflineWord("fr", 1, 1);
            Assert.Equal("heart", word.Word);
            Assert.Equal(new[] { "heart", "earth", "hate" }, word.Answers);
            Assert.Equal("planet", (await archive.GetOfflineWord("fr", 2, 0)).Word);
            Assert.Null(await archive.GetOfflineWord("fr", 1, 2));
            // All the fr lookups above cause a single fetch, so levels are kept per language after
            // loading.
            Assert.Equal(1, Server.Calls.Count(c => c.Api == "wordhub/getOfflineWords" && c.Form["lang"] == "fr"));
            // The level lookup ignores case: "PLANET" is found in level 2.
            Assert.Equal(2, await archive.GetLevelForWord("fr", "PLANET"));

            // This seed is fetched with getSeed, whose reply maps the word to its answers.
            Server.Reply("wordhub/getSeed", "{\"crate\":[\"crate\",\"react\",\"trace\"]}");
            var seed = await archive.CheckSeedWord(new SeedWordFor("crate").Seed, "fr");
            Assert.Equal(new[] { "crate", "react", "trace" }, seed.Answers);
            Assert.Equal("crate", Server.Last("wordhub/getSeed").Form["word"]);
        }

        private class SeedWordFor
        {
            public SeedWordFor(string word) { Seed = new Gardaria.WordHub.SeedWord(word); }
            public Gardaria.WordHub.SeedWord Seed { get; }
        }

        [Fact]
        public void DictionarySettings_StartWithTheDefaultFontSize()
        {
            // Fresh settings are stored and the environment creator swapped, so Current is built
            // as a DictionaryEnvironment that reads them, with font size 16 by default.
            Storage.Put("ApplicationSettings", new ApplicationSettings());
            Gardaria.Core.Environment.EnvironmentCreator = () => new DictionaryEnvironment();
            Assert.Equal(16, Gardaria.Core.Environment.Current.ApplicationSettings.FontSize);
        }

        /// <summary>
        /// Minimal environment that supplies only the base URL and the current language.
        /// </summary>
        private class DictionaryEnvironment : Gardaria.Core.Environment
        {
            public override string BaseUrl => "file:///android_asset/";
            protected override string GetCurrentLanguage() => "en";
        }

        [Fact]
        public void PageInfo_FromLinkKeepsTheLinkAndDecodesWordAndSource()
        {
            // A dictionary link keeps its URL and takes the word from the path and the language
            // from the host's first label.
            var page = PageInfo.FromLink("http://de.lexicon.example/Haus");
            Assert.Equal("http://de.lexicon.example/Haus", page.Url);
            Assert.Equal(("Haus", "de", PageSource.Dictionary), (page.Word, page.Language, page.Source));

            // A medical link takes the word from the query, with + decoded to a space, and gives
            // English; a link to an unrecognised host gives null.
            page = PageInfo.FromLink("http://medical-dictionary.lexicon.example/_/dict.aspx?word=heart+attack");
            Assert.Equal(("heart attack", "en", PageSource.Medical), (page.Word, page.Language, page.Source));
            Assert.Null(PageInfo.FromLink("http://example.org/x"));
            // Serialize followed by Deserialize must give back an equal PageInfo.
            Assert.Equal(page, PageInfo.Deserialize(page.Serialize()));
        }
    }
}
