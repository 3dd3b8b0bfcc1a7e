/*
 * Runs the WordHub app from its start through scripted commands against the class-fixture game
 * server. The tests cover login, registration, e-mail, social and web-callback sign-in, settings,
 * language and sound. RunAs adds GARDARIA_SOCIAL_USER to the app's environment, and FacebookSignIn
 * uses it to pick the social account's name. Steps splits the output so that index 0 is the start
 * screen and index i is the screen after the i-th command. Post sends forms straight to the server
 * to set up accounts or check what the app stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Gardaria.Tests
{
    /// <summary>
    /// WordHub's jobs, each run from the app's start on the device, as a player would, against the
    /// game-server stand-in.
    /// </summary>
    public class WordHubTests : IClassFixture<GameServerProcess>
    {
        private static readonly string App = Apps.Bin("Gardaria.WordHub", "Gardaria.WordHub.dll");
        private readonly GameServerProcess _server;

        public WordHubTests(GameServerProcess server)
        {
            _server = server;
        }

        /// <summary>
        /// Runs as the social user "player" when a test does not pick one.
        /// </summary>
        private string Run(string dataDir, params string[] commands) => RunAs("player", dataDir, commands);

        private string RunAs(string socialUser, string dataDir, params string[] commands)
        {
            var env = new Dictionary<string, string> { ["GARDARIA_API_URL"] = _server.Url, ["GARDARIA_SOCIAL_USER"] = socialUser };
            return Apps.OnDevice(App, dataDir, env, commands);
        }

        /// <summary>The screens printed after each command, the first one being the start.</summary>
        private static string[] Steps(string output)
        {
            Assert.DoesNotContain("crash:", output);
            return output.Split("\n> ");
        }

        /// <summary>The fragments line of a screen: the shown fragment comes without "(hidden)".</summary>
        private static string Fragments(string step) => Regex.Match(step, "^fragments: (.*)$", RegexOptions.Multiline).Groups[1].Value;

        /// <summary>
        /// Requires exactly one shown fragment; Single throws when none or several are shown.
        /// </summary>
        private static string Shown(string step) => Fragments(step).Split(", ").Single(f => !f.EndsWith("(hidden)"));

        /// <summary>
        /// Six commands, so the screen after submitting is steps[6].
        /// </summary>
        private static string[] Register(string name, string email) => new[]
        {
            "tap login_details_button", "tap RegisterButton", "type editTextName " + name,
            "type editTextEmail " + email, "type editTextPassword secret1", "tap buttonSubmit",
        };

        [Fact]
        public void Start_ShowsTheLoginMenu_RegisterOpensTheEmailScreen_BackReturns()
        {
            var steps = Steps(Run(Apps.NewDataDir(), "tap login_details_button", "tap RegisterButton", "back"));
            Assert.StartsWith("activity: MainActivity", steps[0]);
            Assert.Contains("fragments: LoginMenu", steps[0]);
            Assert.Contains("Button #PlayOffline \"Play timed\"", steps[0]);
            Assert.Contains("Button #RegisterButton \"Register\"", steps[1]);
            // steps[2] is the screen after RegisterButton, with the register choice checked.
            Assert.Contains("RadioButton #buttonRegister [x] \"Register\"", steps[2]);
            Assert.Contains("EditText #editTextName", steps[2]);
            // After back, the e-mail screen is hidden under the login menu.
            Assert.Contains("fragments: LoginMenu, LoginTfd (hidden)", steps[3]);
        }

        [Fact]
        public void RegisterByEmail_ShowsTheGamesList()
        {
            var steps = Steps(Run(Apps.NewDataDir(), Register("Ann", "ann@example.com")));
            Assert.Equal("GameMenu", Shown(steps[6]));
            Assert.Contains("TextView #HeaderTitle \"Challenges\"", steps[6]);
            Assert.Contains("\"Play with a random opponent\"", steps[6]);
        }

        [Fact]
        public void SignOut_ThenLogInAgain_AWrongPasswordShowsTheError()
        {
            var dataDir = Apps.NewDataDir();
            // The first run registers and leaves the session in dataDir, so the second run starts
            // on the game menu.
            Steps(Run(dataDir, Register("Ben", "ben@example.com")));
            var steps = Steps(Run(dataDir, "tap btnSettings", "tap Sign out", "tap login_details_button", "tap E-mail",
                "type editTextEmail ben@example.com", "type editTextPassword wrong12", "tap buttonSubmit",
                "type editTextPassword secret1", "tap buttonSubmit"));
            Assert.Equal("GameMenu", Shown(steps[0]));
            // steps[2] follows Sign out, steps[7] the wrong-password submit and steps[9] the right
            // one.
            Assert.Equal("LoginMenu", Shown(steps[2]));
            Assert.Contains("toast: Wrong e-mail or password.", steps[7]);
            Assert.Equal("LoginTfd", Shown(steps[7]));
            Assert.Equal("GameMenu", Shown(steps[9]));
        }

        [Fact]
        public void FacebookSignIn_ShowsTheGamesList()
        {
            var steps = Steps(RunAs("dora", Apps.NewDataDir(), "tap login_details_button", "tap Facebook"));
            Assert.Equal("GameMenu", Shown(steps[2]));
            // Asked about the token made from that user, the server returns the same name.
            Assert.Contains("\"Name\":\"dora\"", Post("loginFacebook", ("accessToken", "test-dora")));
        }

        [Fact]
        public void WebSignIn_TheAuthCallbackSignsInWithItsToken()
        {
            var token = Post("registration", ("email", "gil@example.com"), ("psw", "secret1"), ("Name", "Gil"));
            // Takes the word characters of the Token field from the registration reply.
            token = Regex.Match(token, "\"Token\":\"(\\w+)\"").Groups[1].Value;
            // The Twitter tap opens the browser login, and the intent command then delivers the
            // callback carrying the token.
            var steps = Steps(Run(Apps.NewDataDir(), "tap login_details_button", "tap Twitter", "intent wordhub://auth/twitter?token=" + token, "tap gamemenu_statistics"));
            Assert.Contains("intent: android.intent.action.VIEW https://secure.lexicon.example/api/loginExt.ashx?", steps[2]);
            Assert.Contains("callback=wordhub%3A%2F%2Fauth%2Ftwitter", steps[2]);
            Assert.Equal("GameMenu", Shown(steps[3]));
            Assert.Contains("TextView #playerNameView \"Gil\"", steps[4]);
        }

        [Fact]
        public void EmailScreen_SubmitWaitsForValidFields_ForgotPasswordOpensItsPage()
        {
            var steps = Steps(Run(Apps.NewDataDir(), "tap login_details_button", "tap E-mail", "type editTextEmail annexample.com",
                "type editTextPassword abcde", "type editTextEmail ann@example.com", "type editTextPassword abcd", "type editTextPassword abcde", "tap forgotPasswordButton"));
            // steps[4] has an e-mail without "@" and steps[6] a 4-character password; both keep
            // submit disabled.
            Assert.Contains("Button #buttonSubmit \"Log in\" (disabled)", steps[4]);
            Assert.Contains("Button #buttonSubmit \"Log in\" (disabled)", steps[6]);
            // The newline right after the title shows that the button carries no "(disabled)"
            // mark.
            Assert.Contains("Button #buttonSubmit \"Log in\"\n", steps[7]);
            // The forgot-password page gets the typed e-mail, url-encoded.
            Assert.Contains("WebView url=https://wordhub.example/forgot-password?email=ann%40example.com", steps[8]);
        }

        [Fact]
        public void Settings_RateOpensTheStore()
        {
            var steps = Steps(Run(Apps.NewDataDir(), "tap btnSettings", "tap Rate the app"));
            Assert.Contains("dialog: SettingsDialog", steps[1]);
            Assert.Contains("intent: android.intent.action.VIEW market://details?id=com.gardaria.wordhub", steps[2]);
        }

        private string Post(string api, params (string Key, string Value)[] form)
        {
            var content = new FormUrlEncodedContent(form.ToDictionary(f => f.Key, f => f.Value));
            // Creates a new HttpClient for each call and blocks on the reply.
            return new HttpClient().PostAsync(_server.Url + "api/" + api + ".ashx", content).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void ChangeLanguage_TheServerKeepsThePlayersLanguage()
        {
            var dataDir = Apps.NewDataDir();
            Steps(Run(dataDir, Register("Eve", "eve@example.com")));
            Steps(Run(dataDir, "tap btnSettings", "tap Language", "tap Spanish"));
            // Logging in again through the API returns the language chosen on the device.
            Assert.Contains("\"PreferredGameLang\":\"es\"", Post("login", ("email", "eve@example.com"), ("psw", "secret1")));
        }

        [Fact]
        public void SoundOff_ARoundStartsWithoutSounds()
        {
            // By default, starting a round plays its start sound, so its absence later shows the
            // toggle took effect.
            Assert.Contains("sound: startsound", Run(Apps.NewDataDir(), "tap PlayOffline"));
            var steps = Steps(Run(Apps.NewDataDir(), "tap btnSettings", "tap ON", "back", "tap PlayOffline"));
            // steps[2] follows tapping ON, which switches the toggle to OFF.
            Assert.Contains("ToggleButton [ ] \"OFF\"", steps[2]);
            Assert.Equal("Game", Shown(steps[4]));
            // Joining the steps gives back the whole output, which must contain no sound line.
            Assert.DoesNotContain("sound:", string.Join("\n> ", steps));
        }
    }
}
