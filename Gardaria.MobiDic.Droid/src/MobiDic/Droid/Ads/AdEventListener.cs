using System;
using Android.Gms.Ads;

namespace Gardaria.MobiDic.Droid.Ads
{
	/// <summary>
	/// Raises the interstitial's listener calls as events.
	/// </summary>
	public class AdEventListener : AdListener
	{
		public event Action AdLoaded;
		public event Action AdClosed;
		public event Action AdOpened;

		public override void OnAdClosed()
		{
			base.OnAdClosed();
			AdClosed?.Invoke();
		}

		public override void OnAdOpened()
		{
			base.OnAdOpened();
			AdOpened?.Invoke();
		}
	}
}
