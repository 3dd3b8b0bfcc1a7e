/*
 * Contract with one method returning a boolean network-connection check.
 */
namespace Gardaria.MobileBook.Modes
{
	public interface INetworkConnectionChecker
	{
		bool IsNetworkConnected();
	}
}
