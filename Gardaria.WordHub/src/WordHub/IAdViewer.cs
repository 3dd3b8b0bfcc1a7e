/*
 * Requests to show either a full-screen ad or the bottom banner ad.
 */
namespace Gardaria.WordHub
{
    public interface IAdViewer
    {
        void ShowFullscreenBanner();
        void ShowBottomBannerAd();
    }
}
