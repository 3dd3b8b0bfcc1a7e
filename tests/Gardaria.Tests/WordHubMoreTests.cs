/*
 * Runs UI tests that start the app on a device with a list of commands (taps, typing, waits,
 * pushes, calls) and then check the text the device printed. Each test first sets up server state
 * through Api, which posts form fields to the server's api/<name>.ashx endpoints and parses the
 * reply as JSON. RunAs puts the sign-in taps in front of a test's commands, and Step cuts the
 * printed output into one chunk per command so an assertion can check the screen after one exact
 * step. Some tests then read the account back through Api to confirm what the server stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Gardaria.Tests
{
    /// <summary>
    /// WordHub's leaderboard, statistics, levels, store and the rest, each run from the app's start
    /// on the device against the game-server stand-in. Accounts the test needs are made on the
    /// server first; the device signs in to them with e-mail and password.
    /// </summary>
    public class WordHubMoreTests : IClassFixture<GameServerProcess>
    {
        /// <summary>
        /// Resolved once per class and passed to every device run made by Run.
        /// </summary>
        private static readonly string App = Apps.Bin("Gardaria.WordHub", "Gardaria.WordHub.dll");
        /// <summary>
        /// Shared by all tests. Api is its only user and builds a full URL on each call, so no base
        /// address is set.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// IClassFixture shares one server across all tests in the class, so accounts made by
        /// earlier tests remain on it. Account's random e-mail suffix keeps names from clashing.
        /// </summary>
        private readonly GameServerProcess _server;

        public WordHubMoreTests(GameServerProcess server)
        {
            _server = server;
        }

        /// <summary>
        /// A null dataDir gets a new directory from Apps.NewDataDir, so the run starts with no
        /// saved app state. The server URL reaches the app under the key GARDARIA_API_URL.
        /// </summary>
        private string Run(string dataDir, params string[] commands) =>
            Apps.OnDevice(App, dataDir ?? Apps.NewDataDir(), new Dictionary<string, string> { ["GARDARIA_API_URL"] = _server.Url }, commands);

        /// <summary>Signs in to the account on the device, then runs the commands.</summary>
        private string RunAs(string email, params string[] commands) => Run(null, new[]
        {
            "tap login_details_button", "tap RegisterButton", "tap buttonLogin", "type editTextEmail " + email, "type editTextPassword secret1", "tap buttonSubmit"
        }.Concat(commands).ToArray());

        /// <summary>
        /// Blocks on .Result for both the post and the body read, so callers stay synchronous. The
        /// HTTP status is not checked; whatever body comes back is parsed.
        /// </summary>
        private JsonElement Api(string name, params string[] form)
        {
            // The form arguments are read as name/value pairs. For example, Api("login", "email",
            // e, "psw", "secret1") posts email=e and psw=secret1. The count must be even, and a
            // repeated name keeps its last value.
            var fields = new Dictionary<string, string>();
            for (var i = 0; i < form.Length; i += 2)
                fields[form[i]] = form[i + 1];
            // Url is joined by plain concatenation, so _server.Url must end with a slash for the
            // path to come out as .../api/login.ashx.
            var reply = Http.PostAsync(_server.Url + "api/" + name + ".ashx", new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
            // A reply starting with { or [ is parsed as it is. Any other text is first serialized
            // as a JSON string, so it still parses and yields a String root; for example, the
            // reply abc becomes "abc".
            return JsonDocument.Parse(reply.StartsWith("{") || reply.StartsWith("[") ? reply : JsonSerializer.Serialize(reply)).RootElement;
        }

        /// <summary>A new account on the server: its e-mail, id and token.</summary>
        private (string Email, int Id, string Token) Account(string name)
        {
            // "N" formats the Guid as 32 hex digits with no hyphens, and the first 8 are kept.
            // Repeated names such as Ranked0 in later runs therefore still get distinct e-mails on
            // the shared server.
            var email = name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.example";
            // Every account uses the password secret1. RunAs types it and the later login calls
            // reuse it.
            var player = Api("registration", "email", email, "psw", "secret1", "Name", name);
            // GetProperty throws if the reply lacks Id or Token, which fails the test here rather
            // than later.
            return (email, player.GetProperty("Id").GetInt32(), player.GetProperty("Token").GetString());
        }

        /// <summary>What the device printed for the n-th command of that text (1-based).</summary>
        private static string Step(string output, string command, int nth = 1)
        {
            // Splitting at a newline followed by "> " makes each piece begin with its command. A
            // piece matches only if its whole first line equals the command: "tap E" matches "tap
            // E\n..." but not "tap Exit". Matches are kept in output order, so nth picks the nth
            // run of that command.
            var steps = output.Split("\n> ").Where(s => s.StartsWith(command + "\n")).ToList();
            // With fewer than nth matches, the test fails with the full output in the message
            // instead of an index error.
            Assert.True(steps.Count >= nth, "no step \"" + command + "\" [" + nth + "] in:\n" + output);
            return steps[nth - 1];
        }

        /// <summary>
        /// Counts list rows, meaning lines that begin with [ after indentation and contain "]
        /// WordhubButton". The leaderboard test compares these counts before and after More.
        /// </summary>
        private static int Rows(string step) => step.Split('\n').Count(l => l.TrimStart().StartsWith("[") && l.Contains("] WordhubButton"));

        /// <summary>
        /// The letters spell LIKE, LAKE, LIE and ALIKE. Each word ends with E, so this game has
        /// four "tap E" steps and the 4th is its last tap.
        /// </summary>
        private static readonly string[] FirstOfflineGame = { "tap L", "tap I", "tap K", "tap E", "tap L", "tap A", "tap K", "tap E", "tap L", "tap I", "tap E", "tap A", "tap L", "tap I", "tap K", "tap E" };
        /// <summary>
        /// The letters spell LIVE, LIE, VIA and ALIVE, giving three more "tap E" steps. A test
        /// running both games sees the 7th "tap E" as the last tap of the second game.
        /// </summary>
        private static readonly string[] SecondOfflineGame = { "tap L", "tap I", "tap V", "tap E", "tap L", "tap I", "tap E", "tap V", "tap I", "tap A", "tap A", "tap L", "tap I", "tap V", "tap E" };

        [Fact]
        public void Leaderboard_FriendsAndEveryone_RatingAndTheRoundsPoints_LoadMore()
        {
            // Thirty other ranked accounts give the everyone list entries beyond the player's own,
            // so More has rows to add.
            for (var i = 0; i < 30; i++)
                Account("Ranked" + i);
            var me = Account("Leader");
            // Plays one timed game and ends it with btnDone, checks statistics, then opens the
            // ranking and, in turn, switches to everyone, taps More (the left button) and picks
            // this week.
            var output = RunAs(me.Email, new[] { "tap gamemenu_new_game", "tap Timed game" }.Concat(FirstOfflineGame).Concat(new[] { "tap btnDone", "tap gamemenu_statistics", "back",
                "tap gamemenu_ranking", "tap leaderboard_everyoneButton", "tap itemButtons_leftButton", "tap leaderboard_radioButton_thisWeek" }).ToArray());
            // The round's score is added to the player's points.
            var round = Step(output, "tap E", 4);
            // The 4th "tap E" is the last letter, so the round shows 4 of 4 words found.
            Assert.Contains("TextView #found_words1 \"4\"\n    TextView #total_words1 \"/4\"\n", round);
            // The score is taken from the #player_score1 text with a regex. It must be non-zero,
            // or the points checks below would pass against an empty account.
            var score = System.Text.RegularExpressions.Regex.Match(round, "#player_score1 \"([0-9]+)\"").Groups[1].Value;
            Assert.NotEqual("0", score);
            // The account is new, so its points equal this single round's score.
            Assert.Contains("TextView #textViewPoints \"Points: " + score + "\"", Step(output, "tap gamemenu_statistics"));
            var friends = Step(output, "tap gamemenu_ranking");
            Assert.Contains("RadioButton #leaderboard_friendsButton [x]", friends);
            Assert.Contains("TextView #button_title \"Leader\"", friends);
            Assert.Contains("Button #itemButtons_rightButton \"Find friends\"", friends);
            // A new account shows rating 1200 on the everyone list.
            var everyone = Step(output, "tap leaderboard_everyoneButton");
            Assert.Contains("Button #itemButtons_leftButton \"More\"", everyone);
            Assert.Contains("Button #itemButtons_rightButton \"Top\"", everyone);
            Assert.Contains("TextView #button_description \"Rating 1200\"", everyone);
            var more = Step(output, "tap itemButtons_leftButton");
            // The left button is labelled More on the everyone tab; tapping it must add rows above
            // the current ones.
            Assert.True(Rows(more) > Rows(everyone), "More adds the ranks above");
            var week = Step(output, "tap leaderboard_radioButton_thisWeek");
            // This week lists points instead of rating, so the round's score appears and the 1200
            // rating text is gone.
            Assert.Contains("TextView #button_description \"" + score + " points\"", week);
            Assert.DoesNotContain("Rating 1200", week);
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void PlayerStatistics_FriendBlockInvite_AcceptAndDecline()
        {
            var me = Account("Stats");
            var other = Account("Other");
            var declined = Account("Declined");
            var accepted = Account("Accepted");
            // Other is made a friend on the server before the run, so its profile first shows
            // Remove friend.
            Api("friendList/add", "UToken", me.Token, "userId", other.Id.ToString());
            // Two invitations to this player, from Declined and Accepted, give the device entries
            // the test taps by those names.
            Api("game/invite", "UToken", declined.Token, "opId", me.Id.ToString(), "lang", "en");
            Api("game/invite", "UToken", accepted.Token, "opId", me.Id.ToString(), "lang", "en");
            // Each profile button is tapped in turn. blockButton is tapped twice to check both
            // labels, and the three backs after playButton lead to the list that holds the
            // inviters.
            var output = RunAs(me.Email, "tap gamemenu_statistics", "back", "tap gamemenu_ranking", "tap Other", "tap addFriendButton", "tap blockButton", "tap blockButton",
                "tap playButton", "back", "back", "tap Declined", "tap declineFriendButton", "back", "tap Accepted", "tap acceptFriendButton");
            var mine = Step(output, "tap gamemenu_statistics");
            Assert.Contains("TextView #playerNameView \"Stats\"", mine);
            Assert.Contains("TextView #textViewCurrentRating \"Rating: 1200\"", mine);
            Assert.Contains("Button #myProfileButton \"My profile\"", mine);
            Assert.Contains("TextView #textViewBestRating \"Best rating: ?\"", mine);
            Assert.Contains("Button #addFriendButton \"Remove friend\"", Step(output, "tap Other"));
            Assert.Contains("Button #addFriendButton \"Add friend\"", Step(output, "tap addFriendButton"));
            Assert.Contains("Button #blockButton \"Unblock\"", Step(output, "tap blockButton"));
            // nth = 2 reads the screen after the second block tap, which flips the label back.
            Assert.Contains("Button #blockButton \"Block\"", Step(output, "tap blockButton", 2));
            var invite = Step(output, "tap playButton");
            Assert.Contains("toast: Invitation sent.", invite);
            Assert.Contains("Button #playButton \"Invited\" (disabled)", invite);
            Assert.Contains("Button #declineFriendButton \"Decline\"", Step(output, "tap Declined"));
            Assert.Contains("Button #playButton \"Invite\"", Step(output, "tap declineFriendButton"));
            // The 4th back comes after the decline, and the declined inviter is no longer listed.
            Assert.DoesNotContain("\"Declined\"", Step(output, "back", 4));
            Assert.Contains("sound: startsound", Step(output, "tap acceptFriendButton"));
            // Accepting an invitation leaves Game as the last fragment, meaning a game has
            // started.
            Assert.Matches("fragments: [^\n]*, Game(\n|$)", Step(output, "tap acceptFriendButton"));
            var friends = Api("friendList/get", "UToken", me.Token);
            // The server's friend list ends up empty because the first addFriendButton tap removed
            // Other, and accepting an invitation does not add a friend.
            Assert.Equal(0, friends.GetArrayLength());
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void CompletedGames_AreForPro_TheNagAndTheBuyButtonAnswerUnpaid()
        {
            var me = Account("Nagged");
            // Opens statistics five times. The nag dialog should appear only on the fifth; No
            // dismisses it, then the completed-games row and the buy button are tried.
            var output = RunAs(me.Email, "tap gamemenu_statistics", "back", "tap gamemenu_statistics", "back", "tap gamemenu_statistics", "back", "tap gamemenu_statistics", "back",
                "tap gamemenu_statistics", "tap No", "tap completedGamesRow", "tap Yes", "tap buyProButton", "back", "tap gamemenu_statistics");
            // The 4th opening shows no dialog at all.
            Assert.DoesNotContain("dialog:", Step(output, "tap gamemenu_statistics", 4));
            var nag = Step(output, "tap gamemenu_statistics", 5);
            Assert.Contains("TextView #Dialog_Message \"Buy the Pro version to play without ads?\"", nag);
            // Tapping the completed-games row on an unpaid account brings up the same nag.
            Assert.Contains("TextView #Dialog_Message \"Buy the Pro version to play without ads?\"", Step(output, "tap completedGamesRow"));
            Assert.Contains("billing: buy com.gardaria.wordhub.pro: unpaid", Step(output, "tap Yes"));
            Assert.Contains("billing: buy com.gardaria.wordhub.pro: unpaid", Step(output, "tap buyProButton"));
            var after = Step(output, "tap gamemenu_statistics", 6);
            // Both buys stay unpaid, so the completed-games view never opened and the buy button
            // is still shown.
            Assert.DoesNotContain("CompletedGamesView", after);
            Assert.Contains("TextView #textViewBestRating \"Best rating: ?\"", after);
            Assert.Contains("WordhubButton #buyProButton", after);
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void Achievements_FromTheMenuAndTheProfile_ShowWhatThePlayerHolds()
        {
            var me = Account("Achiever");
            // Sets the player's GMStat on the server before the run, and the achievements screen
            // must reflect its achievements value.
            Api("player/update", "UToken", me.Token, "GMStat", "{\"achievements\":3}");
            var output = RunAs(me.Email, "tap gamemenu_achievements", "back", "tap gamemenu_statistics", "tap myProfileButton");
            var list = Step(output, "tap gamemenu_achievements");
            Assert.Contains("<achievement_noobie_active>", list);
            Assert.Contains("<achievement_seven_active>", list);
            Assert.Contains("<achievement_findallwords_inactive>", list);
            Assert.Contains("TextView #button_title \"Busy player\"", list);
            // Opened from the profile, PlayerAchievements is shown while PlayerStatisticsView
            // stays hidden behind it.
            Assert.Contains("fragments: LoginMenu (hidden), LoginTfd (hidden), GameMenu (hidden), PlayerAchievements, PlayerStatisticsView (hidden)", Step(output, "tap myProfileButton"));
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void Levels_ProgressLockedLevelsBuyingUnpaid_TimedAndUntimedGames()
        {
            var me = Account("Leveller");
            // Opens the levels screen, tries to buy level 2, plays the first timed game to the
            // end, backs out, and then starts an untimed game.
            var output = RunAs(me.Email, new[] { "tap gamemenu_statistics", "tap singlePlayerGamesRow", "tap buttonBuy", "tap layoutButtonPlayTimed" }
                .Concat(FirstOfflineGame).Concat(new[] { "back", "tap layoutButtonPlayUntimed" }).ToArray());
            var levels = Step(output, "tap singlePlayerGamesRow");
            Assert.Contains("TextView #textDescription \"0 of 50 games played\"", levels);
            Assert.Contains("TextView #tv_words_label \"words found of 0 (0%)\"", levels);
            Assert.Contains("TextView #textTitle \"Level 2\"", levels);
            Assert.Contains("Button #buttonBuy \"$0.99\"", levels);
            // Splitting on the text gives one piece more than its count, so 10 pieces means 9
            // locked levels.
            Assert.Equal(9, levels.Split("TextView #textDescription \"Locked\"").Length - 1);
            var buy = Step(output, "tap buttonBuy");
            Assert.Contains("billing: buy com.gardaria.wordhub.level2: unpaid", buy);
            Assert.Contains("Button #buttonBuy \"$0.99\"", buy);
            Assert.Contains("TextView #gameTimer \"01:59\"", Step(output, "tap layoutButtonPlayTimed"));
            // The first back leaves the finished game, and the levels screen now counts 1 game and
            // 4 of 4 words (100%).
            var played = Step(output, "back");
            Assert.Contains("TextView #textDescription \"1 of 50 games played\"", played);
            Assert.Contains("TextView #tv_words_found \"4\"", played);
            Assert.Contains("TextView #tv_words_label \"words found of 4 (100%)\"", played);
            Assert.Contains("TextView #textTimedDescription \"Timed: 1 games, 4 words\"", played);
            var untimed = Step(output, "tap layoutButtonPlayUntimed");
            Assert.Contains("WordwheelView #wordwheel", untimed);
            Assert.Contains("Letter \"V\"", untimed);
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void Levels_AGameQuitWithNoWordsFound_CountsItsWordsInTheTotal()
        {
            var me = Account("Quitter");
            // Leaves the timed game at once and confirms with Yes; the second back returns to the
            // levels screen.
            var output = RunAs(me.Email, "tap gamemenu_statistics", "tap singlePlayerGamesRow", "tap layoutButtonPlayTimed", "back", "tap Yes", "back");
            var levels = Step(output, "back", 2);
            Assert.Contains("TextView #textDescription \"1 of 50 games played\"", levels);
            // A quit game still counts as played, and its 4 words join the total with none found,
            // giving 0%.
            Assert.Contains("TextView #tv_words_label \"words found of 4 (0%)\"", levels);
        }

        [Fact]
        public void Store_ProForMoneyUnpaid_ProForCoinsNeedsMoreCoins_TrialAsTheServerAnswers()
        {
            var me = Account("Shopper");
            // The switch follows the player's trial once the server has answered, hence the waits.
            var output = RunAs(me.Email, "tap btnSettings", "tap Store", "tap store_trial_switch", "wait 1000", "back", "tap gamemenu_statistics", "back", "tap btnSettings", "tap Store",
                "tap store_trial_switch", "wait 1000", "tap store_btn_buy_coins", "back", "tap store_btn_buy");
            var store = Step(output, "tap Store");
            Assert.Contains("TextView #store_product_title \"WordHub Pro\"", store);
            Assert.Contains("Button #store_btn_buy \"$2.99\"", store);
            Assert.Contains("ToggleButton #store_trial_switch [ ] \"OFF\"", store);
            // After the first tap and wait the trial is on, and a later visit opens with it still
            // on.
            Assert.Contains("ToggleButton #store_trial_switch [x] \"ON\"", Step(output, "wait 1000"));
            Assert.Contains("TextView #textViewBestRating \"Best rating: ?\"", Step(output, "tap gamemenu_statistics"));
            Assert.Contains("ToggleButton #store_trial_switch [x] \"ON\"", Step(output, "tap Store", 2));
            // The second tap turns the trial off again.
            Assert.Contains("ToggleButton #store_trial_switch [ ] \"OFF\"", Step(output, "wait 1000", 2));
            Assert.Contains("dialog: CoinsDialog", Step(output, "tap store_btn_buy_coins"));
            Assert.Contains("billing: buy com.gardaria.wordhub.pro: unpaid", Step(output, "tap store_btn_buy"));
            var login = Api("login", "email", me.Email, "psw", "secret1");
            // The server ends with Prm 0 and PrmTry false, matching the unpaid buy and the switch
            // left off.
            Assert.Equal(0, login.GetProperty("Prm").GetInt32());
            Assert.False(login.GetProperty("PrmTry").GetBoolean());
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void CoinsDialog_PurchasesUnpaid_SharingEarnsFreeCoins()
        {
            var me = Account("Coins");
            // Opens the coins dialog, tries both purchases, shares on one service, and waits for
            // the reward to show.
            var output = RunAs(me.Email, "tap layoutCoins", "tap coins_buy_small", "tap coins_buy_large", "tap Twitter", "wait 500");
            var dialog = Step(output, "tap layoutCoins");
            Assert.Contains("TextView #coins_title \"You have 50 coins\"", dialog);
            Assert.Contains("Button #coins_buy_small \"$0.99\"", dialog);
            Assert.Contains("billing: buy com.gardaria.wordhub.coins.small: unpaid", Step(output, "tap coins_buy_small"));
            Assert.Contains("billing: buy com.gardaria.wordhub.coins.large: unpaid", Step(output, "tap coins_buy_large"));
            Assert.Contains("intent: android.intent.action.VIEW https://twitter.com/intent/tweet?text=Play WordHub with me.", Step(output, "tap Twitter"));
            // Cuts out only the text between coins_instant_buttons and coins_free_text2. That way
            // the check sees only the share buttons: the one just used is gone and the other
            // remains.
            var instant = Step(output, "wait 500").Split("LinearLayout #coins_instant_buttons")[1].Split("TextView #coins_free_text2")[0];
            Assert.Contains("\"Facebook\"", instant);
            Assert.DoesNotContain("\"Twitter\"", instant);
            // The account starts with 50 coins and sharing adds 10, so the count shows 60.
            Assert.Contains("TextView #textCoins \"60\"", Step(output, "wait 500"));
            var server = Api("login", "email", me.Email, "psw", "secret1");
            // The server stores the same 60 coins and a ShareStatus of 16.
            Assert.Equal(60, server.GetProperty("Coins").GetInt32());
            Assert.Equal(16, server.GetProperty("ShareStatus").GetInt32());
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void RecommendedApps_OpenTheirStorePages()
        {
            // Runs without signing in; the null dataDir gives a fresh app state.
            var output = Run(null, "tap btnSettings", "tap Recommended apps", "tap Dictionary", "tap Dictionary Pro");
            Assert.Contains("TextView #HeaderTitle \"Recommended apps\"", Step(output, "tap Recommended apps"));
            Assert.Contains("intent: android.intent.action.VIEW market://", Step(output, "tap Dictionary"));
            Assert.Contains("intent: android.intent.action.VIEW market://", Step(output, "tap Dictionary Pro"));
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void WebViewerAndWebViewDialog_ShowTheAppsTexts()
        {
            // "How to play" opens as a fragment, while "Privacy" opens as a dialog that the second
            // back closes.
            var output = Run(null, "tap btnSettings", "tap How to play", "back", "tap btnSettings", "tap Privacy", "back");
            var rules = Step(output, "tap How to play");
            Assert.Contains("WebView url=file:///android_asset/ \"How to play Tap the letters of the wheel", rules);
            Assert.Contains("fragments: LoginMenu (hidden), WebViewer", rules);
            var privacy = Step(output, "tap Privacy");
            Assert.Contains("dialog: WebViewDialog", privacy);
            Assert.Contains("WebView #webview_dialog_view url=file:///android_asset/ \"Privacy WordHub keeps your name", privacy);
            // The 2nd back is the one after the Privacy dialog, so no dialog remains.
            Assert.DoesNotContain("dialog:", Step(output, "back", 2));
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void RateUsReminder_AfterTwoFinishedOfflineGames_RateNowOpensTheStore()
        {
            // Plays the first offline game, backs out, plays the second and answers the reminder
            // with Rate now.
            var output = Run(null, new[] { "tap PlayOffline" }.Concat(FirstOfflineGame).Concat(new[] { "back", "tap PlayOffline" }).Concat(SecondOfflineGame)
                .Concat(new[] { "tap Rate now" }).ToArray());
            // No reminder appears after only one finished game.
            Assert.DoesNotContain("Do you like WordHub?", Step(output, "back"));
            // The 7th "tap E" is the last tap of the second game (four from the first game and
            // three from the second), and the reminder appears there.
            var reminder = Step(output, "tap E", 7);
            Assert.Contains("TextView #Dialog_Message \"Do you like WordHub? Please rate it.\"", reminder);
            Assert.Contains("Button #Dialog_ButtonTwo \"Later\"", reminder);
            Assert.Contains("Button #Dialog_ButtonFour \"Send feedback\"", reminder);
            var rate = Step(output, "tap Rate now");
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.gardaria.wordhub", rate);
            // Rate now opens the store page and closes the dialog.
            Assert.DoesNotContain("dialog:", rate);
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void Sharing_FromTheLevelsScreen_IsPrinted()
        {
            var me = Account("Sharer");
            // Opens the levels screen, taps Share, then picks one sharing target.
            var output = RunAs(me.Email, "tap gamemenu_statistics", "tap singlePlayerGamesRow", "tap Share", "tap Facebook");
            Assert.Contains("intent: chooser \"Sharing\" android.intent.action.SEND type=text/plain", Step(output, "tap Share"));
            // The shared text carries the account's Id, so it differs for every account.
            Assert.Contains("android.intent.extra.TEXT=Play WordHub with me. https://wordhub.example/player/" + me.Id, Step(output, "tap Share"));
            Assert.Contains("share: facebook Play WordHub with me. https://wordhub.example/player/" + me.Id, Step(output, "tap Facebook"));
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public async System.Threading.Tasks.Task PushNotification_ReachesTheGameFlow_ShowsItAndRefreshesTheGames()
        {
            var me = Account("Pushed");
            var from = Account("Pusher");
            // The invitation is made while the device waits; the push then brings it into the list.
            var device = System.Threading.Tasks.Task.Run(() => RunAs(me.Email, "wait 12000", "push alert=Pusher invites you to a game;userId=" + from.Id, "wait 500"));
            await System.Threading.Tasks.Task.Delay(6000);
            Api("game/invite", "UToken", from.Token, "opId", me.Id.ToString(), "lang", "en");
            var output = await device;
            var push = Step(output, "push alert=Pusher invites you to a game;userId=" + from.Id);
            Assert.Contains("toast: Pusher invites you to a game", push);
            // After the push, the refreshed list shows the inviter.
            Assert.Contains("TextView #button_title \"Pusher\"", Step(output, "wait 500"));
            Assert.DoesNotContain("crash:", output);
        }

        [Fact]
        public void PhoneCall_DuringARound_EarnsBusyPlayer_AndTheRoundGoesOn()
        {
            var me = Account("Caller");
            // Starts a timed round, then simulates two incoming calls during it.
            var output = RunAs(me.Email, "tap gamemenu_statistics", "tap singlePlayerGamesRow", "tap layoutButtonPlayTimed", "call 5550100", "call 5550100");
            var call = Step(output, "call 5550100");
            // The first call unlocks the achievement, and the round keeps running with Game still
            // the last fragment.
            Assert.Contains("toast: Achievement unlocked: Busy player", call);
            Assert.Contains("WordwheelView #wordwheel", call);
            Assert.Matches("fragments: [^\n]*, Game(\n|$)", call);
            // The second call shows no toast, so the achievement is announced only once.
            Assert.DoesNotContain("toast:", Step(output, "call 5550100", 2));
            // The server's stored GMStat text must carry an achievements value of 2048.
            var stat = Api("login", "email", me.Email, "psw", "secret1").GetProperty("GMStat").GetString();
            Assert.Contains("\"achievements\":2048", stat);
            Assert.DoesNotContain("crash:", output);
        }
    }
}
