/*
 * Drives the WordHub app through scripted device commands with Apps.OnDevice and checks the
 * printed screens. The class-fixture game server serves both the app and direct form posts from
 * the tests. Each run's output is cut into steps on "\n> ". Step picks the step for a command, and
 * Shown, Text, Letters and Seconds read from it the fragment names, control texts, wheel letters
 * and timer. Expected answers come from the server's first offline round, or from Answers, which
 * filters the bundled word list by the wheel's letters. Expected scores come from ScoreByLength
 * indexed by word length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

namespace Gardaria.Tests
{
    /// <summary>
    /// WordHub's play: offline and online rounds, new games, round info and game info, each run from
    /// the app's start on the device against the game-server stand-in. The answers a test types
    /// come from the server's offline words, or from its word list for the letters the wheel shows.
    /// </summary>
    public class WordHubPlayTests : IClassFixture<GameServerProcess>
    {
        private static readonly string App = Apps.Bin("Gardaria.WordHub", "Gardaria.WordHub.dll");
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// Indexed by word length: a 3-letter word scores 2 and a 5-letter word scores 5.
        /// </summary>
        private static readonly int[] ScoreByLength = { 0, 0, 0, 2, 3, 5, 8, 13, 21, 34, 55, 89 };
        /// <summary>
        /// Keeps only all-letter entries of 3 or more characters, lowercased and without
        /// duplicates, so they compare with Letters' lowercased output.
        /// </summary>
        private static readonly string[] WordList = File.ReadAllLines(Path.Combine(Apps.Root, "stubs", "GameServer", "words", "en.txt"))
            .Select(w => w.Trim().ToLowerInvariant()).Where(w => w.Length >= 3 && w.All(char.IsLetter)).Distinct().ToArray();
        private readonly GameServerProcess _server;

        public WordHubPlayTests(GameServerProcess server)
        {
            _server = server;
        }

        private string Run(string dataDir, params string[] commands)
        {
            // Points the app at the fixture's server; any "crash:" line in the output fails the
            // test.
            var output = Apps.OnDevice(App, dataDir, new Dictionary<string, string> { ["GARDARIA_API_URL"] = _server.Url }, commands);
            Assert.DoesNotContain("crash:", output);
            return output;
        }

        /// <summary>
        /// Logs in through the e-mail screen with an account made by Account, then appends the
        /// given commands.
        /// </summary>
        private static string[] SignIn(string email, params string[] commands) => new[]
        {
            "tap login_details_button", "tap RegisterButton", "tap buttonLogin", "type editTextEmail " + email, "type editTextPassword secret1", "tap buttonSubmit"
        }.Concat(commands).ToArray();

        private string Api(string name, params string[] form)
        {
            var fields = new Dictionary<string, string>();
            // Form values come as alternating name and value arguments, e.g. Api("login", "email",
            // e, "psw", p).
            for (var i = 0; i < form.Length; i += 2)
                fields[form[i]] = form[i + 1];
            // Blocks on the result, since the tests themselves run synchronously.
            return Http.PostAsync(_server.Url + "api/" + name + ".ashx", new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>A new account on the server: its name, e-mail, id and token.</summary>
        private (string Name, string Email, string Id, string Token) Account(string name)
        {
            // A 6-character suffix from a new Guid keeps names and e-mails unique, because xUnit
            // keeps one fixture server for the whole class.
            name += Guid.NewGuid().ToString("N").Substring(0, 6);
            var player = JsonDocument.Parse(Api("registration", "email", name + "@test.example", "psw", "secret1", "Name", name)).RootElement;
            return (name, name + "@test.example", player.GetProperty("Id").GetInt32().ToString(), player.GetProperty("Token").GetString());
        }

        /// <summary>What the device printed for the n-th command of that text (1-based).</summary>
        private static string Step(string output, string command, int nth = 1)
        {
            // A step is the text between "\n> " separators that begins with the command line
            // itself, so "tap Play" does not also match "tap Play [2]".
            var steps = output.Split("\n> ").Where(s => s.StartsWith(command + "\n")).ToList();
            // nth counts repeats of the same command; too few repeats fails and prints the whole
            // output.
            Assert.True(steps.Count >= nth, "no step \"" + command + "\" [" + nth + "] in:\n" + output);
            return steps[nth - 1];
        }

        /// <summary>The fragments on the screen (those not hidden).</summary>
        private static string Shown(string step) =>
            string.Join(", ", step.Substring(step.LastIndexOf("fragments: ") + 11).Split('\n')[0].Split(", ").Where(f => !f.EndsWith(" (hidden)")));

        /// <summary>
        /// Value of the control printed as #id "text", or an empty string when the step has no such
        /// control.
        /// </summary>
        private static string Text(string step, string id) => Regex.Match(step, "#" + id + " \"([^\"]*)\"").Groups[1].Value;

        /// <summary>
        /// Concatenates the single characters printed as Letter "X" and lowercases them, e.g.
        /// Letter "T", Letter "E", Letter "A" give "tea".
        /// </summary>
        private static string Letters(string step) => string.Concat(Regex.Matches(step, "Letter \"(.)\"").Select(m => m.Groups[1].Value)).ToLowerInvariant();

        /// <summary>The list's words made of the letters, shortest first, so a word's prefixes that are answers come before it.</summary>
        private static string[] Answers(string letters) =>
            WordList.Where(w => { var left = letters.ToList(); return w.All(left.Remove); }).OrderBy(w => w.Length).ThenBy(w => w, StringComparer.Ordinal).ToArray();

        /// <summary>The first offline round: the seed and its answers, as the server hands them out.</summary>
        private string[] FirstOfflineRound() => JsonSerializer.Deserialize<string[][][]>(Api("wordhub/getOfflineWords", "lang", "en"))[0][0];

        /// <summary>
        /// Reads gameTimer as minutes and seconds, e.g. "01:30" gives 90; an empty timer, as in
        /// untimed play, makes ParseExact throw.
        /// </summary>
        private static int Seconds(string step) => (int)TimeSpan.ParseExact(Text(step, "gameTimer"), @"mm\:ss", null).TotalSeconds;

        [Fact]
        public void OfflineTimed_TwoRightWordsAndAWrongOne_ShowTheScore_WhileTheClockRuns()
        {
            var answers = FirstOfflineRound().OrderBy(w => w.Length).ToArray();
            // Keeps only answers that have no other answer as a prefix, so typing one cannot match
            // a shorter answer on the way; the first two are the right words.
            var right = answers.Where(w => !answers.Any(a => a != w && w.StartsWith(a))).Take(2).ToArray();
            // The longest answer reversed is the wrong word; the assertion below checks that no
            // answer is a prefix of it either.
            var wrong = new string(answers.Last().Reverse().ToArray());
            Assert.DoesNotContain(answers, a => wrong.StartsWith(a));
            // The second word is tapped on the wheel, letter by letter ("tap E [2]" is the second E).
            var taps = right[1].ToUpperInvariant().Select((c, i) => "tap " + c + " [" + (right[1].ToUpperInvariant().Take(i).Count(x => x == c) + 1) + "]").ToArray();
            // "wait 1500" gives the timer a later reading to compare with the start screen.
            var output = Run(Apps.NewDataDir(), new[] { "tap PlayOffline", "wait 1500", "type et_user_input " + right[0] }.Concat(taps)
                .Concat(new[] { "type et_user_input " + wrong, "back", "tap Yes" }).ToArray());
            var start = Step(output, "tap PlayOffline");
            Assert.Equal("Game", Shown(start));
            // The wheel shows one letter per character of the longest answer.
            Assert.Equal(answers.Last().Length, Letters(start).Length);
            Assert.True(Seconds(Step(output, "wait 1500")) < Seconds(start), "the clock runs");
            // E.g. a 3-letter first word shows 2, and a 4-letter second word raises it to 2 + 3 =
            // 5.
            Assert.Equal(ScoreByLength[right[0].Length].ToString(), Text(Step(output, "type et_user_input " + right[0]), "scoreView"));
            // After the first tap the input holds just that letter.
            Assert.Equal(right[1].Substring(0, 1).ToUpperInvariant(), Text(Step(output, taps[0]), "et_user_input"));
            var score = ScoreByLength[right[0].Length] + ScoreByLength[right[1].Length];
            Assert.Equal(score.ToString(), Text(Step(output, taps.Last()), "scoreView"));
            var afterWrong = Step(output, "type et_user_input " + wrong);
            // The wrong word changes neither score nor counter and stays in the input field.
            Assert.Equal(score.ToString(), Text(afterWrong, "scoreView"));
            Assert.Equal("2", Text(afterWrong, "wordCounter"));
            Assert.Equal(wrong.ToUpperInvariant(), Text(afterWrong, "et_user_input"));
            Assert.Contains("Dialog_Message \"Quit this game?\"", Step(output, "back"));
            var info = Step(output, "tap Yes");
            Assert.Equal("GameRoundInfo", Shown(info));
            Assert.Equal(score.ToString(), Text(info, "player_score1"));
            Assert.Equal("2", Text(info, "found_words1"));
            // Found word view 1 holds the word entered by taps.
            Assert.Contains("#FoundWordView1 \"" + right[1].ToUpperInvariant() + "\"", info);
        }

        [Fact]
        public void OfflineUntimed_SavedAndResumed_ScoresByTheShareOfAnswersFound()
        {
            // The ordinal tie-break fixes which answer comes first among equal lengths, and the
            // loop's expectations follow that order.
            var answers = FirstOfflineRound().OrderBy(w => w.Length).ThenBy(w => w, StringComparer.Ordinal).ToArray();
            var dataDir = Apps.NewDataDir();
            // First run: one answer, then back and Save, which returns to the login menu with the
            // round kept in dataDir.
            var first = Run(dataDir, "tap PlayUntimed", "type et_user_input " + answers[0], "back", "tap Save");
            // An untimed round prints an empty timer.
            Assert.Equal("", Text(Step(first, "tap PlayUntimed"), "gameTimer"));
            Assert.Equal("1", Text(Step(first, "type et_user_input " + answers[0]), "scoreView"));
            Assert.Contains("Button #Dialog_ButtonOne \"Save\"", Step(first, "back"));
            Assert.Equal("LoginMenu", Shown(Step(first, "tap Save")));
            var rest = answers.Skip(1).Select(w => "type et_user_input " + w).ToArray();
            // The second run uses the same dataDir and resumes with one word already counted.
            var second = Run(dataDir, new[] { "tap PlayUntimed" }.Concat(rest).ToArray());
            Assert.Equal("1", Text(Step(second, "tap PlayUntimed"), "wordCounter"));
            var score = 1;
            for (var found = 2; found <= answers.Length; found++)
            {
                var share = found / (double)answers.Length;
                // Each later word adds 1, 2 or 3 by the share found after it. With 6 answers,
                // shares 2/6 ≈ 0.3333, 3/6, 4/6 ≈ 0.667, 5/6 and 6/6 add 2, 2, 3, 3, 3, for a
                // total of 1 + 13 = 14.
                score += share <= 0.333 ? 1 : share <= 0.666 ? 2 : 3;
                // The last answer ends the round, so its step shows round info instead of the
                // score view.
                if (found < answers.Length)
                    Assert.Equal(score.ToString(), Text(Step(second, rest[found - 2]), "scoreView"));
            }
            var info = Step(second, rest.Last());
            Assert.Equal("GameRoundInfo", Shown(info));
            Assert.Equal(score.ToString(), Text(info, "player_score1"));
        }

        [Fact]
        public void OfflineWithoutAnAccount_TheFinishedGameReachesTheServerAfterSigningIn()
        {
            // The account exists only on the server; the app plays offline without it and signs in
            // afterwards.
            var me = Account("Solo");
            var answers = FirstOfflineRound().OrderBy(w => w.Length).ThenBy(w => w, StringComparer.Ordinal).ToArray();
            var output = Run(Apps.NewDataDir(), new[] { "tap PlayOffline" }.Concat(answers.Select(w => "type et_user_input " + w)).Append("tap btnDone").Concat(SignIn(me.Email)).ToArray());
            // Typing the last answer ends the round by itself.
            Assert.Equal("GameRoundInfo", Shown(Step(output, "type et_user_input " + answers.Last())));
            Assert.Equal("LoginMenu", Shown(Step(output, "tap btnDone")));
            Assert.Equal("GameMenu", Shown(Step(output, "tap buttonSubmit")));
            // Asks the server for the account's last finished English round, which must be the one
            // played before signing in.
            var last = JsonDocument.Parse(Api("wordhub/getLastRoundStat", "UToken", me.Token, "lang", "en", "finished", "1")).RootElement;
            // The seed is the longest answer, and the found words match all answers in any order.
            Assert.Equal(answers.OrderByDescending(w => w.Length).First(), last.GetProperty("seed").GetString());
            Assert.Equal(answers.OrderBy(w => w), last.GetProperty("wordsFound").EnumerateArray().Select(w => w.GetString()).OrderBy(w => w));
        }

        [Fact]
        public void RandomOnlineGame_PlayedToTheEnd_RoundInfo_GameInfo_AndASecondGameGivenUp()
        {
            var me = Account("Online");
            var dataDir = Apps.NewDataDir();
            // The first run signs in and reads the wheel's letters from the round that Play opens.
            var letters = Letters(Step(Run(dataDir, SignIn(me.Email, "tap Play")), "tap Play"));
            Assert.True(letters.Length >= 6, "a round's letters: " + letters);
            // Every list word the letters can spell, each letter used at most as often as it
            // appears: with "aet", "tea" passes but "tee" fails at its second e.
            var answers = Answers(letters);
            var words = answers.Select(w => "type et_user_input " + w).ToArray();
            // Same dataDir; "tap Play [2]" targets the second control titled Play. The round is
            // played out, then a new random game is started, quit and given up.
            var output = Run(dataDir, new[] { "tap Play [2]" }.Concat(words).Concat(new[] { "tap btnDone", "back", "back", "tap gamemenu_new_game", "tap Random opponent", "back", "tap Yes", "tap btnDone", "tap buttonGiveup", "tap Yes", "tap buttonRematch" }).ToArray());
            var round = Step(output, "tap Play [2]");
            // Compared sorted, because the wheel may print the letters in another order.
            Assert.Equal(letters.OrderBy(c => c), Letters(round).OrderBy(c => c));
            Assert.Equal("10 hints", Text(round, "hint_button"));
            // Every answer is typed, so the expected score is the sum by length, e.g. answers of
            // 3, 3 and 4 letters give 2 + 2 + 3 = 7.
            var score = answers.Sum(w => ScoreByLength[w.Length]);
            var info = Step(output, words.Last());
            Assert.Equal("GameRoundInfo", Shown(info));
            Assert.Equal("Round over", Text(info, "textViewTitle"));
            Assert.Equal(score.ToString(), Text(info, "player_score1"));
            Assert.Equal(answers.Length.ToString(), Text(info, "found_words1"));
            Assert.EndsWith(" Bot", Text(info, "gameRoundInfo_player2_label"));
            // btnDone moves from round info to game info for round 1, with the same score.
            var game = Step(output, "tap btnDone");
            Assert.Equal("GameInfo", Shown(game));
            Assert.Contains("TextView #RoundNumberText \"Round 1\"\n        TextView #MyScoreText \"" + score + "\"", game);
            Assert.Contains("Button #buttonPlay \"Play\"", game);
            // The second back returns to the game menu; the third, inside the new round, asks to
            // quit it.
            Assert.Equal("GameMenu", Shown(Step(output, "back", 2)));
            Assert.Contains("Dialog_Message \"Quit this round? It will count as finished.\"", Step(output, "back", 3));
            Assert.Contains("Button #buttonGiveup \"Give up\"", Step(output, "tap btnDone", 2));
            // The second "tap Yes" confirms giving up, and the result screen offers a rematch.
            var gaveUp = Step(output, "tap Yes", 2);
            Assert.StartsWith("You gave up against ", Text(gaveUp, "totalScoreLabel"));
            Assert.Contains("Button #buttonRematch \"Rematch\"", gaveUp);
            var rematch = Step(output, "tap buttonRematch");
            Assert.Contains("toast: Invitation sent.", rematch);
            Assert.Contains("Button #buttonRematch \"Invited\" (disabled)", rematch);
        }

        [Fact]
        public void NewGame_FriendSearchPages_ChallengeByLanguage_TheInvitationDeclinedThenAccepted()
        {
            // Two accounts plus 21 sharing the crowd prefix, so the search results overflow the
            // first page.
            var me = Account("Host");
            var friend = Account("Guest");
            // The friend's language, set on the server, is what makes the invite dialog name
            // Spanish.
            Api("game/setLang", "UToken", friend.Token, "lang", "es");
            var crowd = "Pal" + Guid.NewGuid().ToString("N").Substring(0, 6);
            for (var i = 0; i < 21; i++)
                Account(crowd);
            var output = Run(Apps.NewDataDir(), SignIn(me.Email, "tap gamemenu_new_game", "type find_search_edit " + crowd, "tap find_search_button", "tap More",
                "type find_search_edit " + friend.Name, "tap find_search_button", "tap Invite", "tap English"));
            var page = Step(output, "tap find_search_button");
            // The first page ends at item [19] with a More button; More adds [20] and removes the
            // button.
            Assert.Contains("[19] WordhubButton", page);
            Assert.DoesNotContain("[20] WordhubButton", page);
            Assert.Contains("Button #moreButton \"More\"", page);
            var more = Step(output, "tap More");
            Assert.Contains("[20] WordhubButton", more);
            Assert.DoesNotContain("#moreButton", more);
            var dialog = Step(output, "tap Invite");
            Assert.Contains("dialog: ChallengeLanguageDialog", dialog);
            Assert.Contains("TextView #challenge_description \"" + friend.Name + " plays in Spanish. Choose the language of the game.\"", dialog);
            Assert.Contains("toast: Invitation sent.", Step(output, "tap English"));
            // The friend, in a fresh data dir, sees the invitation under the host's name and
            // declines it; it is gone after back.
            var declined = Run(Apps.NewDataDir(), SignIn(friend.Email, "tap " + me.Name, "tap declineFriendButton", "back"));
            Assert.Contains("TextView #button_title \"" + me.Name + "\"", Step(declined, "tap buttonSubmit"));
            Assert.DoesNotContain(me.Name, Step(declined, "back"));
            // A second invitation goes straight through the API, and Play then opens its round for
            // the friend.
            Api("game/invite", "UToken", me.Token, "opId", friend.Id, "lang", "en");
            var accepted = Run(Apps.NewDataDir(), SignIn(friend.Email, "tap Play"));
            Assert.Equal("Game", Shown(Step(accepted, "tap Play")));
            Assert.True(Letters(Step(accepted, "tap Play")).Length >= 6);
            // Afterwards the host's previous opponents list includes the friend.
            var previous = Run(Apps.NewDataDir(), SignIn(me.Email, "tap gamemenu_new_game", "tap Previous opponents"));
            Assert.Contains("TextView #button_title \"" + friend.Name + "\"", Step(previous, "tap Previous opponents"));
        }

        [Fact]
        public void Hints_CostACoinEach_UpToTenARound_WithNoCoinsTheCoinsDialogOpens_AndBuyingStaysUnpaid()
        {
            var me = Account("Hinter");
            var dataDir = Apps.NewDataDir();
            var letters = Letters(Step(Run(dataDir, SignIn(me.Email, "tap Play")), "tap Play"));
            var answers = Answers(letters);
            // Hints are used on the shortest answer; one hint per letter completes it.
            var shortest = answers[0];
            var hints = Enumerable.Repeat("tap hint_button", shortest.Length).ToArray();
            var output = Run(dataDir, new[] { "tap Play [2]" }.Concat(hints).ToArray());
            var first = Step(output, "tap hint_button");
            Assert.Equal(shortest.Substring(0, 1).ToUpperInvariant(), Text(first, "et_user_input"));
            // Each hint costs one coin from 50 and takes one of 10 hints, so one hint shows 49
            // coins and 9 hints.
            Assert.Equal("49", Text(first, "textCoins"));
            Assert.Equal("9 hints", Text(first, "hint_button"));
            var word = Step(output, "tap hint_button", shortest.Length);
            Assert.Equal("1", Text(word, "wordCounter"));
            Assert.Contains("TextView \"" + shortest.ToUpperInvariant() + "\"", word);
            // After as many hints as the word has letters, the word counts as found, e.g. a
            // 3-letter word leaves 47 coins.
            Assert.Equal((50 - shortest.Length).ToString(), Text(word, "textCoins"));

            var poor = Account("Poor");
            // Posting a count of 50 to regHint for this account leaves its round with 0 hints and
            // 0 coins, as the next assertions check.
            Api("game/regHint", "UToken", poor.Token, "count", "50");
            // With nothing left, the hint button opens the coins dialog; the small pack stays
            // unpaid, and the wait lets the round resume.
            var broke = Run(Apps.NewDataDir(), SignIn(poor.Email, "tap Play", "tap hint_button", "tap coins_buy_small", "back", "wait 1500"));
            Assert.Equal("0 hints", Text(Step(broke, "tap Play"), "hint_button"));
            var coins = Step(broke, "tap hint_button");
            Assert.Contains("dialog: CoinsDialog", coins);
            Assert.Equal("You have 0 coins", Text(coins, "coins_title"));
            Assert.Contains("billing: buy com.gardaria.wordhub.coins.small: unpaid", Step(broke, "tap coins_buy_small"));
            var resumed = Step(broke, "wait 1500");
            Assert.DoesNotContain("dialog:", resumed);
            Assert.Equal("0", Text(resumed, "textCoins"));
            // The timer after the wait must be lower than its value at back.
            Assert.True(Seconds(resumed) < Seconds(Step(broke, "back")), "the clock runs again");
        }

        [Fact]
        public void RoundInfo_AllAnswersArePro_AWordIsLookedUp_AndTheResultShared()
        {
            var me = Account("Reader");
            // The shortest offline answer, played in a timed online game started from the new-game
            // menu.
            var word = FirstOfflineRound().OrderBy(w => w.Length).First();
            var output = Run(Apps.NewDataDir(), SignIn(me.Email, "tap gamemenu_new_game", "tap Timed game", "type et_user_input " + word, "back", "tap Yes",
                "tap gameRoundInfo_showAllAnswersButton", "tap Yes", "tap " + word.ToUpperInvariant(), "tap facebook_imageButton"));
            // Showing all answers first asks the player to buy Pro.
            var pro = Step(output, "tap gameRoundInfo_showAllAnswersButton");
            Assert.Contains("TextView #Dialog_Message \"Buy the Pro version to play without ads?\"", pro);
            // The purchase stays unpaid, so the button remains and only the single found row is
            // listed.
            var unpaid = Step(output, "tap Yes", 2);
            Assert.Contains("billing: buy com.gardaria.wordhub.pro: unpaid", unpaid);
            Assert.Contains("Button #gameRoundInfo_showAllAnswersButton \"Show all answers\"", unpaid);
            Assert.Single(Regex.Matches(unpaid, "FoundRowView"));
            // Tapping a found word opens its dictionary page.
            Assert.Contains("intent: android.intent.action.VIEW https://dictionary.example/" + word.ToUpperInvariant(), Step(output, "tap " + word.ToUpperInvariant()));
            // The shared text carries the word's score by length and a count of 1 word.
            Assert.Contains("share: facebook I scored " + ScoreByLength[word.Length] + " points with 1 words in WordHub.", Step(output, "tap facebook_imageButton"));
        }
    }
}
