/*
 * Keeps a single interstitial ad for the given activity and loads it on request. Callers call
 * RequestFullScreenAd ahead of time, then ShowFullScreenAd, which shows the ad only once it has
 * loaded.
 */
using Android.App;
using Android.Gms.Ads;
using Gardaria.Core;

namespace Gardaria.MobiDic.Droid.Ads
{
	public class AndroidAdManager : AdManager
	{
		private Activity _activity;
		InterstitialAd _interstitialAd;
		AdEventListener _adEventListener;
		private bool _needRequestNewAd;
		
		public AndroidAdManager (Activity activity)
		{
			_activity = activity;
			_needRequestNewAd = true;
			_interstitialAd = new InterstitialAd(_activity);
			_interstitialAd.AdUnitId = "ca-app-pub-0000000000000000/0000000000";
			_adEventListener = new AdEventListener ();
			_adEventListener.AdLoaded += () => 
			{
			};
			_adEventListener.AdClosed += () => 
			{
			};
			_adEventListener.AdOpened += () => 
			{
			};
		}
		public override void RequestFullScreenAd ()
		{
			// The flag forces a load the first time and after each show. Otherwise a load starts
			// only when the ad is neither loaded nor loading, so repeated calls never stack
			// requests.
			if (_needRequestNewAd || (!_interstitialAd.IsLoaded && !_interstitialAd.IsLoading)) {
                var adRequest = new AdRequest.Builder();
				_interstitialAd.LoadAd (adRequest.Build ());
				_needRequestNewAd = false;
			}
		}

		public override bool ShowFullScreenAd ()
		{
			// When the ad has not loaded, returns false; a later request reloads it if the
			// previous load failed.
			if (_interstitialAd.IsLoaded) {
				_interstitialAd.Show ();
				// Makes the next RequestFullScreenAd load a new ad whatever IsLoaded and IsLoading
				// report.
				_needRequestNewAd = true;
				return true;
			}
			return false;
		}
	}
}
