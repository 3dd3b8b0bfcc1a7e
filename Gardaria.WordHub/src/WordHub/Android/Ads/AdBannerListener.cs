/*
 * Manages two ad slots. The first is a bottom banner, added to the given container and reloaded at
 * most once every 30 seconds. The second is an interstitial, loaded in advance and shown on
 * demand. Only the interstitial gets this object as its listener, so the overridden callbacks
 * pause the game flow while it is open and resume it when it closes. They also drop a used or
 * failed ad so that RequestNewInterstitial can load a fresh one.
 */
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Purchase;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Games.WordHub.Droid.PlatformSpecific;
using System;
using TinyIoC;

namespace Gardaria.WordHub.Android.Ads
{
    public class AdBannerListener : AdListener, IAdViewer
    {
        private readonly Context _context;
        private AdView _bottomBanner;
        private DateTime _lastShowDateTime;
        private readonly string _adBottomSpaceName;
        private string _adFullscreenSpaceName;
        private int _attemps;
        private int MAX_ATTEMPS = 5;
        private InterstitialAd _fullscreenAd;

        public AdBannerListener(Context context, ViewGroup bannerContainer)
        {
            _context = context;
            // Screen width in dp is pixels divided by density. For example, 1536 px at density 2.0
            // is 768 dp, above 728, so the leaderboard size is used; 1080 px at 2.625 is about 411
            // dp and gets the standard banner.
            float width = context.Resources.DisplayMetrics.WidthPixels / context.Resources.DisplayMetrics.Density;
            _bottomBanner = new AdView(context);
            if (width > 728)
                _bottomBanner.AdSize = AdSize.Leaderboard;
            else
                _bottomBanner.AdSize = AdSize.Banner;
            _bottomBanner.AdUnitId = PlatformConfiguration.BottomBannerId;
            bannerContainer.AddView(_bottomBanner);
        }

        public void Start()
        {
            ShowBottomBannerAd();
        }

        public void Stop()
        {
        }

        public void ShowFullscreenBanner()
        {
            // When no ad is ready, this call only starts a load. The first request therefore shows
            // nothing, and a later call can show the ad.
            if (_fullscreenAd != null && _fullscreenAd.IsLoaded)
                _fullscreenAd.Show();
            else
                RequestNewInterstitial();
        }

        public override void OnAdClosed()
        { 
            RequestNewInterstitial();
            var gamesFlow = TinyIoCContainer.Current.Resolve<WordHubGameFlow>();
            gamesFlow.OnResume();
            gamesFlow.OnAdClosed(true);
        }

        public override void OnAdOpened()
        {
            // Clearing the shown ad lets the RequestNewInterstitial call in OnAdClosed create a
            // new one.
            _fullscreenAd = null;
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().OnPause();
        }

        public override void OnAdFailedToLoad(int errorCode)
        {
            // Clearing the field lets the next RequestNewInterstitial start a fresh load.
            _fullscreenAd = null;
        }

        public void RequestNewInterstitial()
        {
            // Does nothing while an ad object exists, whether it is still loading or ready, so
            // repeated calls do not start parallel loads.
            if (_fullscreenAd == null)
            {
                _fullscreenAd = new InterstitialAd(_context);
                _fullscreenAd.AdUnitId = PlatformConfiguration.FullscreenBannerId;
                _fullscreenAd.AdListener = this;
                AdRequest.Builder builder = new AdRequest.Builder();
                _fullscreenAd.LoadAd(builder.Build());
            }
        }

        public void ShowBottomBannerAd()
        {
            // _lastShowDateTime starts at DateTime.MinValue, so the first call always loads. A
            // call made 10 seconds after a load is skipped.
            if ((DateTime.UtcNow - _lastShowDateTime).TotalSeconds >= 30)
            {
                AdRequest.Builder builder = new AdRequest.Builder();
                _bottomBanner.LoadAd(builder.Build());
                _lastShowDateTime = DateTime.UtcNow;
            }
        }

        public void OnApplicationExit(string p0)
        {
        }

        protected override void Dispose(bool disposing)
        {
            _fullscreenAd?.Dispose();
            _fullscreenAd = null;
            _bottomBanner?.Dispose();
            _bottomBanner = null;
            base.Dispose(disposing);
        }
    }
}
