using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Widget;
using Gardaria.Games.Shared;
using Gardaria.Games.WordHub;
using Gardaria.Games.WordHub.ViewModel;

namespace Gardaria.WordHub.Common
{
    public class GardariaResources
    {
        private static GardariaResources _instance;

        /// <summary>
        /// Maps "refType/name" to the resource id from GetIdentifier. Misses (id 0) are cached too,
        /// so a missing name is looked up only once per instance.
        /// </summary>
        private Dictionary<string, int> _resourcesCache = new Dictionary<string, int>();

        /// <summary>
        /// Created through Creator on the first read and reused for later reads.
        /// </summary>
        public static GardariaResources Current => _instance ?? (_instance = Creator());

        /// <summary>
        /// Resolves the name to a string resource id, loads the text, expands variables, then
        /// formats it. An unknown name gives string.Empty rather than null. Format arguments are
        /// applied only after {#...} references are expanded, so placeholders inside referenced
        /// strings also take part in formatting.
        /// </summary>
        public string GetString(string name, params object[] formatArgs)
        {
            var resId = GetResourceByName(name, "string");
            if (resId == 0) return string.Empty;
            var res = GardariaAndroidEnvironment.ApplicationContext.Resources.GetString(resId);
            res = ReplaceVariables(res);

            // Without arguments string.Format is skipped, so text with literal braces and no
            // arguments is returned as it is.
            if (formatArgs == null || formatArgs.Length == 0) return res;
            return string.Format(res, formatArgs);
        }

        private int GetResourceByName(string name, string refType)
        {
            // For example, name "games_play" with refType "string" gives the key
            // "string/games_play". This keeps equal names of different resource types apart.
            var cacheKey = refType + "/" + name;
            if (!_resourcesCache.ContainsKey(cacheKey))
            {
                // GetIdentifier returns 0 when no resource matches, and callers treat 0 as not
                // found.
                _resourcesCache[cacheKey] =
                    GardariaAndroidEnvironment.ApplicationContext.Resources.GetIdentifier(name, refType, "com.gardaria.wordhub");
            }
                
            return _resourcesCache[cacheKey];
        }

        /// <summary>
        /// Used by Current; each call returns a new instance with an empty cache.
        /// </summary>
        public static GardariaResources Creator()
        {
            return new GardariaResources();
        }

        public static class Images
        {
            public static string FacebookIcon { get; } = GenerateImageSource("icons/fb");
            public static string TwitterIcon { get; } = GenerateImageSource("icons/twitter");
            public static string TfdFriendsIcon { get; } = GenerateImageSource("icons/tfd");
            public static string GoogleIcon { get; } = GenerateImageSource("icons/google");
            public static string VkIcon { get; } = GenerateImageSource("icons/vk");
            public static string YahooIcon { get; } = GenerateImageSource("icons/yahoo");
            public static string ShareIcon { get; } = GenerateImageSource("icons/share-icon");
            public static string RandomIcon { get; } = GenerateImageSource("icons/random-opponent");
            public static string RandomOpponent { get; } = GenerateImageSource("random-opponent");
            public static string PreviousOpponentsIcon => GenerateImageSource("icons/previous-opponent");

            public static string TimedGameIcon => GenerateImageSource("icons/timed");
            public static string UntimedGameIcon => GenerateImageSource("icons/untimed");
            public static string TimedGameIconDisabled => GenerateImageSource("icons/timed-disabled");
            public static string UntimedGameIconDisabled => GenerateImageSource("icons/untimed-disabled");
            public static string MainMenuUntimedGameIcon => GenerateImageSource("untimed-avatar");

            public static string DefaultAvatar => GenerateImageSource("PlaceholderSmall");
            public static string DefaultLargeAvatar => GenerateImageSource("PlaceholderLarge");
            public static string Settings => GenerateImageSource("settings");
            public static string AllAnswers => GenerateImageSource("icons/allanswers_icon");
            public static string GoldCup => GenerateImageSource("goldCup");
            public static string SilverCup => GenerateImageSource("silverCup");
            public static string BronzeCup => GenerateImageSource("bronzeCup");
            public static string SmallIcon => GenerateImageSource("small_icon");
            public static string Coin => GenerateImageSource("coinsIcon");
            public static string TfdFreeApp => GenerateImageSource("tfd-free");
            public static string TfdProApp => GenerateImageSource("tfd-pro");

            public static string NavbarLogo => GenerateImageSource("navbarlogo");
            public static string NavbarAchievements => GenerateImageSource("screentitle_ACHIEVEMENTS");
            public static string NavbarSettings => GenerateImageSource("screentitle_SETTINGS");
            public static string NavbarStore => GenerateImageSource("screentitle_STORE");
            public static string NavbarGardaria => GenerateImageSource("tfdLogo");
            public static string LockedIcon => GenerateImageSource("lockedIcon");

            private static string GenerateImageSource(string image)
            {
                return "res://" + image;
            }

            public static string Flag(string lang)
            {
                return GenerateImageSource("flags/" + lang);
            }

            public static string FlagCircle(string lang)
            {
                return GenerateImageSource("flags-circle/" + lang);
            }
        }

        /// <summary>
        /// Replaces {#<name>} with GardariaResources with @string/name.
        /// Also replaces {@guid}, {@version}, {@current_name} and {@playerId}
        /// </summary>
        protected string ReplaceVariables(string str)
        {
            // Turns the literal backslash pairs \', \n and \t into their characters before any
            // substitution takes place.
            str = str.Replace("\\'", "'");
            str = str.Replace("\\n", "\n");
            str = str.Replace("\\t", "\t");

            // The four {@...} replacements run only when that marker occurs, so most strings skip
            // reading app and player data.
            if (str.IndexOf("{@", StringComparison.Ordinal) >= 0)
            {
                // One GUID is made per call, so every {@guid} in the same string gets the same
                // first 8 hex characters.
                str = str.Replace("{@guid}", Guid.NewGuid().ToString("N").Substring(0, 8));
                str = str.Replace("{@version}", Core.AppEnvironment.Current.AppVersion);
                // When no player is signed in, the name falls back to "Not authorized" and the id
                // to "-1".
                str = str.Replace("{@current_name}", Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo != null ? Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo.Name : "Not authorized");
                str = str.Replace("{@playerId}", Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo != null ? Core.Infrastructure.AuthorizationManager.CurrentPlayerInfo.Id.ToString() : "-1");
            }

            var varPos = -1;
            // Each pass takes the first remaining "{#", reads the name up to the next "}", and
            // replaces every occurrence of that token. For example, "Tap {#games_play}" becomes
            // "Tap " plus the text of games_play. Each "{#" must be followed by a closing brace,
            // and the loop ends when no "{#" is left.
            while ((varPos = str.IndexOf("{#", StringComparison.Ordinal)) >= 0)
            {
                var varEnds = str.IndexOf("}", varPos, StringComparison.Ordinal);

                var varName = str.Substring(varPos + 2, varEnds - varPos - 2);
                // GetString expands the referenced text itself before inserting it, and an unknown
                // name is replaced by an empty string.
                str = str.Replace("{#" + varName + "}", GetString(varName));
            }
            return str;
        }

        /// <summary>
        /// Expects text made of pipe-separated forms, such as "word|words": count 1 selects "word"
        /// and count 5 selects "words". The English rule is always used here. An index beyond the
        /// available forms falls back to the first one, so text without "|" is returned whole.
        /// </summary>
        public string GetNounString(string name, int count, params object[] formatArgs)
        {
            // Formatting runs before the split, so the arguments apply across all forms.
            var str = GetString(name, formatArgs);
            if (string.IsNullOrWhiteSpace(str))
                return string.Empty;

            var words = str.Split(new[] { '|' });
            var index = GetWordIndex("en", count);
            if (index >= 0 && index < words.Length)
            {
                return words[index];
            }
            return words[0];
        }

        /// <summary>
        /// Returns the index of the plural form for count, or -1 for any language other than "en"
        /// or "ru".
        /// </summary>
        private static int GetWordIndex(string language, int count)
        {
            if (language == "en")
            {
                if (count == 1)
                    return 0;
                return 1;
            }
            if (language == "ru")
            {
                // Russian forms: 21 gives 0 (it ends in 1 but not 11); 3 or 23 gives 1; 12 gives
                // 2, because 12 % 100 falls in 12..14 and then in 11..14; 25 and 30 give 2. Index
                // 3 is reached only when no rule matches, such as for -3, since C# % keeps the
                // sign.
                if (count % 10 == 1 && count % 100 != 11)
                    return 0;
                if ((count % 10 >= 2 && count % 10 <= 4) && (count % 100 < 12 || count % 100 > 14))
                    return 1;
                if (count % 10 == 0 || (count % 10 >= 5 && count % 10 <= 9) || (count % 100 >= 11 && count % 100 <= 14))
                    return 2;

                return 3;
            }
            return -1;
        }

        public Drawable GetImageSource(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || !name.StartsWith("res://"))
                return null;

            name = name.Substring(6).ToLower().Replace("/", "_").Replace("-", "_");
            var resId = GetResourceByName(name, "drawable");
            if (resId == 0) return null;
            return GardariaAndroidEnvironment.ApplicationContext.Resources.GetDrawable(resId);
        }

        public string GetLanguageName(string lang)
        {
            return GetImg(Images.Flag(lang)) + " " + Current.GetString("language_name_" + lang);
        }

        public string GetImg(string imgName)
        {
            return "<img src=\"" + imgName + "\" />";
        }


        public class Colors
        {
            /// <summary>
            /// The uint overload reads 0xAARRGGBB: 0xFFCACACA is opaque, with red, green and blue
            /// each 202.
            /// </summary>
            public static Color IndicatorBorder => FromARGB(0xFFCACACA);
            public static Color IndicatorForeground => FromARGB(0xFF2ECC71);
            public static Color TimerNormal => FromARGB(255, 52, 152, 219);
            public static Color TimerTimesUp => FromARGB(255, 255, 0, 0);
            public static Color DetailText { get; } = FromARGB(0xFF7F8C8D);
            public static Color DefaultText { get; } = FromARGB(0xFF334553);
            public static Color NavbarForeground => FromARGB(255, 57, 80, 103);
            public static Color NavbarForegroundWin => FromARGB(255, 39, 174, 96);
            public static Color NavbarForegroundAbout => FromARGB(255, 52, 152, 219);
            public static Color NavbarForegroundDraw => FromARGB(255, 230, 126, 34);
            public static Color NavbarForegroundLost => FromARGB(255, 231, 76, 60);
            /// <summary>
            /// Nine colors; the fifth and ninth entries hold the same value, which CountersColor
            /// also uses.
            /// </summary>
            public static Color[] Letters { get; } = new[]
            {
                FromARGB(0xFF2C3E50),
                FromARGB(0xFFED145B),
                FromARGB(0xFF3498DB),
                FromARGB(0xFFF39C12),
                FromARGB(0xFF1ABC9C),
                FromARGB(0xFF9B59B6),
                FromARGB(0xFFC0392B),
                FromARGB(0xFFF1C40F),
                FromARGB(0xFF1ABC9C)
            };
            public static Color CountersColor { get; } = FromARGB(0xFF1ABC9C);
            public static Color GameInfoGrayScore => FromARGB(255, 189, 195, 199);
            public static Color GameInfoMyScore => FromARGB(255, 52, 152, 219);
            public static Color GameInfoOppScore => FromARGB(255, 241, 196, 15);
            public static Color White { get; } = FromARGB(255, 255, 255, 255);
            public static Color DarkBlue { get; } = FromARGB(255, 52, 73, 94);
            public static Color Transparent { get; } = FromARGB(0, 0, 0, 0);
            public static Color Me { get; } = FromARGB(255, 255, 255, 218);
            public static Color AlreadyFoundWord { get; } = FromARGB(255, 231, 76, 60);

            public static Color[] BubbleColors { get; } = { FromARGB(0xFF05D750), FromARGB(0xFF3498DB), FromARGB(0xFFFF4917), FromARGB(0xFFED145B) };


            public static Color SocialFacebook => FromARGB(255, 59, 89, 152);
            public static Color SocialYahoo => FromARGB(255, 68, 2, 153);
            public static Color SocialGoogle => FromARGB(255, 217, 82, 50);
            public static Color SocialTwitter => FromARGB(255, 0, 172, 237);
            public static Color SocialTheFreeDictionary => FromARGB(255, 52, 152, 219);

            public static Color GamesActive => FromARGB(255, 87, 168, 152);
            public static Color GamesCompleted => FromARGB(255, 64, 78, 91);
            public static Color GamesWaiting => FromARGB(255, 239, 205, 83);
            public static Color GamesChallenges => FromARGB(255, 87, 168, 152);
            public static Color GamesFriends => FromARGB(255, 59, 89, 152);

            public static Color SavedGames => FromARGB(255, 52, 152, 219);

            public static Color StatisticsLabel => FromARGB(255, 127, 140, 141);
            public static Color StatisticsValue => FromARGB(255, 243, 156, 18);
            public static Color StatisticsBackground => FromARGB(255, 44, 62, 80);

            public static Color BuyButton => FromARGB(255, 46, 204, 113);
            public static Color ButtonPlay => FromARGB(255, 46, 204, 113);
            public static Color ButtonPlayDisabled => FromARGB(255, 153, 204, 174);
            public static Color ButtonChallenge => FromARGB(255, 52, 152, 219);
            public static Color ButtonChallenged => FromARGB(255, 149, 165, 166);
            public static Color ButtonGray => FromARGB(255, 149, 165, 166);
            public static Color ButtonWaiting => FromARGB(255, 241, 196, 15);

            public static Color PointsFoundWord => DefaultText;
            public static Color NonFoundWord => FromARGB(255, 149, 165, 166);
            public static Color FoundWord => FromARGB(255, 255, 255, 255);

            public static Color RoundInfoLabel => FromARGB(255, 189, 195, 199);
            public static Color RoundInfoLookUpHint => FromARGB(255, 127, 140, 141);
            public static Color RoundInfoScores => FromARGB(255, 231, 76, 60);

            public static Color ActionButtonForeground => FromARGB(255, 255, 255, 255);


            /// <summary>
            /// Maps w, o, r, d, h, u and b case-insensitively to fixed colors and any other letter
            /// to White. A null letter throws at ToLower.
            /// </summary>
            public static Color GetColorForLetter(string letter)
            {
                switch (letter.ToLower())
                {
                    case "w":
                        return FromARGB(0xFF3498DB);
                    case "o":
                        return FromARGB(0xFFF39C12);
                    case "r":
                        return FromARGB(0xFF8DC63F);
                    case "d":
                        return FromARGB(0xFFED145B);
                    case "h":
                        return FromARGB(0xFFF1C40F);
                    case "u":
                        return FromARGB(0xFF1ABC9C);
                    case "b":
                        return FromARGB(0xFF9B59B6);
                    default:
                        return White;
                }
            }

            public static Color InputViewCorrectColor => FromARGB(255, 46, 204, 113);

            public static Color InputViewNotCorrectColor => FromARGB(255, 231, 76, 60);

            public static Color DisplayTitleLabelColor => DefaultText;

            public static Color PointsColor => FromARGB(255, 237, 20, 91);
            public static Color LightGray => FromARGB(255, 240, 240, 240);

            public static Color ShowAnswers => DarkBlue;

            public static Color HideAnswers => DarkBlue;

            public static Color FromARGB(byte alpha, byte red, byte green, byte blue)
            {
                return Color.Argb(alpha, red, green, blue);
            }

            /// <summary>
            /// Reads the bytes in alpha, red, green, blue order, so the array needs at least four
            /// elements.
            /// </summary>
            internal static Color FromARGB(byte[] color)
            {
                return Color.Argb(color[0], color[1], color[2], color[3]);
            }


            /// <summary>
            /// Shifts each byte out of the packed value. For example, 0xFF2ECC71 gives 255, 46,
            /// 204, 113, the same color as ButtonPlay.
            /// </summary>
            public static Color FromARGB(uint color)
            {
                return FromARGB(
                    (byte)((color >> 24) & 0xFF),
                    (byte)((color >> 16) & 0xFF),
                    (byte)((color >> 8) & 0xFF),
                    (byte)(color & 0xFF));
            }

            /// <summary>
            /// Fill color of an action button: Coins and Waiting share ButtonWaiting, Challenged
            /// and Block are transparent, and Play, Action and any other type fall through to
            /// ButtonPlay.
            /// </summary>
            public static Color GetActionColor(ActionButtonViewModel.ActionButtonType buttonType)
            {
                switch (buttonType)
                {
                    case ActionButtonViewModel.ActionButtonType.Coins:
                        return ButtonWaiting;
                    case ActionButtonViewModel.ActionButtonType.White:
                        return White;
                    case ActionButtonViewModel.ActionButtonType.Waiting:
                        return ButtonWaiting;
                    case ActionButtonViewModel.ActionButtonType.Challenge:
                        return ButtonChallenge;
                    case ActionButtonViewModel.ActionButtonType.Challenged:
                        return Transparent;
                    case ActionButtonViewModel.ActionButtonType.Gray:
                        return ButtonGray;
                    case ActionButtonViewModel.ActionButtonType.Block:
                        return Transparent;
                    case ActionButtonViewModel.ActionButtonType.DarkBlue:
                        return DarkBlue;
                }
                return ButtonPlay;
            }

            /// <summary>
            /// Text color: White and Block get ButtonGray, Challenged gets ButtonChallenged, and
            /// every other type uses White.
            /// </summary>
            public static Color GetActionForegroundColor(ActionButtonViewModel.ActionButtonType buttonType)
            {
                switch (buttonType)
                {
                    case ActionButtonViewModel.ActionButtonType.White:
                        return ButtonGray;
                    case ActionButtonViewModel.ActionButtonType.Challenged:
                        return ButtonChallenged;
                    case ActionButtonViewModel.ActionButtonType.Block:
                        return ButtonGray;
                }
                return White;
            }

            /// <summary>
            /// Border color matches the fill for most types. Challenged instead gets
            /// ButtonChallenged, and unlisted types such as Coins and Block get Transparent.
            /// </summary>
            public static Color GetBorderColor(ActionButtonViewModel.ActionButtonType buttonType)
            {
                switch (buttonType)
                {
                    case ActionButtonViewModel.ActionButtonType.Play:
                    case ActionButtonViewModel.ActionButtonType.Action:
                        return ButtonPlay;
                    case ActionButtonViewModel.ActionButtonType.White:
                        return White;
                    case ActionButtonViewModel.ActionButtonType.Waiting:
                        return ButtonWaiting;
                    case ActionButtonViewModel.ActionButtonType.Challenge:
                        return ButtonChallenge;
                    case ActionButtonViewModel.ActionButtonType.Challenged:
                        return ButtonChallenged;
                    case ActionButtonViewModel.ActionButtonType.Gray:
                        return ButtonGray;
                    case ActionButtonViewModel.ActionButtonType.DarkBlue:
                        return DarkBlue;
                }
                return Transparent;
            }
        }
    }
}
