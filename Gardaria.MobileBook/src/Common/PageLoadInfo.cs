
/*
 * Plain holder for a loaded page's URL, error flag, title and display strings.
 */
namespace Gardaria.MobileBook.Common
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
