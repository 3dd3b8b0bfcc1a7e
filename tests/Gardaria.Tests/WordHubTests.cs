using System.Collections.Generic;
using Xunit;

namespace Gardaria.Tests
{
    /// <summary>
    /// WordHub's jobs, each run from the app's start on the device, as a player would.
    /// </summary>
    public class WordHubTests
    {
        private static readonly string App = Apps.Bin("008_Gardaria", "Gardaria.WordHub.dll");

        private static string Run(params string[] commands) => Apps.OnDevice(App, Apps.NewDataDir(), null, commands);

        [Fact]
        public void Start_ShowsTheLoginMenu_RegisterOpensTheEmailScreen_BackReturns()
        {
            var output = Run("tap login_details_button", "tap RegisterButton", "back");
            var steps = output.Split("\n> ");
            Assert.StartsWith("activity: MainActivity", steps[0]);
            Assert.Contains("fragments: LoginMenu", steps[0]);
            Assert.Contains("Button #PlayOffline \"Play timed\"", steps[0]);
            Assert.Contains("Button #RegisterButton \"Register\"", steps[1]);
            Assert.Contains("RadioButton #buttonRegister [x] \"Register\"", steps[2]);
            Assert.Contains("EditText #editTextName", steps[2]);
            Assert.Contains("fragments: LoginMenu, LoginTfd (hidden)", steps[3]);
            Assert.DoesNotContain("crash:", output);
        }
    }
}
