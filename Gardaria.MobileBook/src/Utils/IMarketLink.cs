/*
 * Contract with one method returning the app's store link as a string.
 */
namespace Gardaria.MobileBook.Utils
{
	public interface IMarketLink
	{
		string GetAppInAppStoreLink();
	}
}
