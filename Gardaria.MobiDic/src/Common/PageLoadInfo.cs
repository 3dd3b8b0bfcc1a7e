/*
 * Carries a loaded page's address, error flag, title, spotlight description and bottom-ad setting.
 */
namespace Gardaria.MobiDic.Common
{
    public class PageLoadInfo
    {
        public string Url { get; set; }
        public bool IsError { get; set; }
        public string Title { get; set; }
        public string SpotlightDescription { get; set; }
        public string ShowAdMobBottomAd { get; set; }
    }
}
