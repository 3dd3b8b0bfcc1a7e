namespace Gardaria.MobiDic.AutoBuild
{
    /// <summary>
    /// What the offline home page shows for this app: its description and its icon as an image
    /// source (a data URI) per platform.
    /// </summary>
    public static class AppHomepageConfig
    {
        public const string Description = "Arabic-English dictionary with offline access to every entry. Type a word to look it up, even without an Internet connection.";

        private const string Icon = "data:image/svg+xml;base64,PHN2ZyB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMjAwMC9zdmciIHdpZHRoPSI2NCIgaGVpZ2h0PSI2NCI+PHJlY3Qgd2lkdGg9IjY0IiBoZWlnaHQ9IjY0IiByeD0iMTIiIGZpbGw9IiMyZTZkYTQiLz48L3N2Zz4=";

        public const string AndroidIcon = Icon;

        public const string iOSIcon = Icon;
    }
}
