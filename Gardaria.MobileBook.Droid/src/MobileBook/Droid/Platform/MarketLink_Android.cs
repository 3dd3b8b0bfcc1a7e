/*
 * Builds the Google Play store page link for this app from the package name held in the shared
 * core environment.
 */
using System;
using Gardaria.MobileBook.Utils;
using Gardaria.Core;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobileBook.Droid.Platform.MarketLink_Android))]

namespace Gardaria.MobileBook.Droid.Platform
{
	public class MarketLink_Android : IMarketLink
	{
		public MarketLink_Android()
		{
		}

		public string GetAppInAppStoreLink()
		{
			return string.Format("https://play.google.com/store/apps/details?id={0}", 
				Core.Environment.Current.PackageName);
		}
	}
}
