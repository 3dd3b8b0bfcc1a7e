/*
 * Builds the app's Play Store page link. The package name comes from the current environment at
 * the time of each call.
 */
using System;
using Gardaria.MobiDic.Utils;
using Gardaria.Core;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobiDic.Droid.Platform.MarketLink_Android))]

namespace Gardaria.MobiDic.Droid.Platform
{
	public class MarketLink_Android : IMarketLink
	{
		public MarketLink_Android()
		{
		}

		public string GetAppInAppStoreLink()
		{
			// The id parameter is taken from Core.Environment.Current, not from AndroidAppConfig.
			return string.Format("https://play.google.com/store/apps/details?id={0}", 
				Core.Environment.Current.PackageName);
		}
	}
}
