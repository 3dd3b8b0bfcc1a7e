/*
 * Abstract contract that platform code implements to request and display full-screen ads.
 */
namespace Gardaria.Core
{
    public abstract class AdManager
    {
        public abstract void RequestFullScreenAd();

        public abstract bool ShowFullScreenAd();
    }
}
