namespace Gardaria.MobileBook.AutoBuild
{
    /// <summary>
    /// The book's icon for the offline home page, as an image source (a data URI) per platform.
    /// </summary>
    public static class AppHomepageConfig
    {
        private const string Icon = "data:image/svg+xml;base64,PHN2ZyB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMjAwMC9zdmciIHdpZHRoPSI2NCIgaGVpZ2h0PSI2NCI+PHJlY3Qgd2lkdGg9IjY0IiBoZWlnaHQ9IjY0IiByeD0iMTIiIGZpbGw9IiMxZTg4ZTUiLz48L3N2Zz4=";

        public const string AndroidIcon = Icon;

        public const string iOSIcon = Icon;
    }
}
