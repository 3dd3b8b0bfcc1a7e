using Android.OS;
using Android.Content;
using Android.Media;
using Android.Gms.Ads;


namespace Gardaria.MobiDic.Droid.Ads
{
	/// <summary>
	/// This is a utility class for constructing and loading Google Mobile Ads views.
	/// </summary>
	public static class AdWrapper {

		/// <summary>
		/// Sets only the unit id. No request is made until CustomBuild loads the ad.
		/// </summary>
		public static InterstitialAd ConstructFullPageAdd(Context con, string UnitID)
		{
			var adView =  new InterstitialAd (con) { 
				AdUnitId = UnitID
			};
			return adView;
		}
		
		/// <summary>
		/// This method constructs the ad setup in google
		/// Swiped from: https://developer.xamarin.com/recipes/android/other_ux/android_ads/create_an_android_ad/#One
		/// </summary>
		/// <param name="con"> should be an activity</param>
		/// <param name="adsize"> Adsize is the size of the bacgrond from this: https://developers.google.com/mobile-ads-sdk/docs/android/banner </param>
		/// <param name="UnitID"> The ad unit id.</param>
		public static AdView ConstructStandardBanner(Context con, AdSize adsize, string UnitID)
		{
			var adView = new AdView (con) { 
				AdSize = adsize,
				AdUnitId = UnitID
			};
			return adView;
		}

		/// <summary>
		/// returns a build add view.
		/// </summary>
		/// <returns>The <see cref="InterstitialAd"/> instance with a request loaded.</returns>
		public static InterstitialAd CustomBuild(this InterstitialAd ad)
		{
			// Sends a default request with no extra parameters. Each call starts another load on
			// the same instance, which is returned so the call can follow construction in a chain.
			var adRequest = new AdRequest.Builder();
			ad.LoadAd(adRequest.Build());
			return ad;
		}
		
		/// <summary>
		/// returns a build add view.
		/// </summary>
		/// <returns>The built <see cref="AdView"/> instance.</returns>
		public static AdView CustomBuild(this AdView ad)
		{
			// Sends the same default request as the interstitial overload.
			var adRequest = new AdRequest.Builder();
			ad.LoadAd(adRequest.Build());
			return ad;
		}
        

	}


}
