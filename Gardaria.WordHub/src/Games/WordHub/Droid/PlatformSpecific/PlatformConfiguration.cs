using Gardaria.Common.Enums;

namespace Gardaria.Games.WordHub.Droid.PlatformSpecific
{
    /// <summary>
    /// Store- and platform-specific ids of the Google Play build. The ad unit ids and the
    /// dictionary apps' package names are placeholders to be filled in for a release.
    /// </summary>
    public static class PlatformConfiguration
    {
        public const string BottomBannerId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
        public const string FullscreenBannerId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

        public static string GetAppStoreUrl(AppEnum app)
        {
            return "market://details?id=" + GetPackageName(app);
        }

        public static string GetPackageName(AppEnum app)
        {
            switch (app)
            {
                case AppEnum.Tfd:
                    return "YOUR_TFD_APP_PACKAGE";
                case AppEnum.TfdPro:
                    return "YOUR_TFD_PRO_APP_PACKAGE";
                default:
                    return "com.gardaria.wordhub";
            }
        }
    }
}
