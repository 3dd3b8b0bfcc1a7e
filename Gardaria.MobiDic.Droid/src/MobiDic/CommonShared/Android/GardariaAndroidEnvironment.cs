/*
 * Fills the shared environment with Android facts once, at construction: package name, version
 * name, device model, OS release, screen pixel size, a KitKat check and the first install time,
 * all read from the given context and Build. The current language is taken from the localizer on
 * each call.
 */
using System;
using System.Diagnostics;

using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Content.PM;
using Gardaria.Commons.Utilities;
using Gardaria.Core;
using Gardaria.MobiDic.Localization;
using Application = Android.App.Application;

namespace Gardaria.MobiDic.CommonShared.Android
{
	[DebuggerDisplay ("AndroidGameCore = {_debugInfo}")]
	public class GardariaAndroidEnvironment : Gardaria.Core.Environment
	{
		/// <summary>
		/// Random hex number plus the context's text, shown by DebuggerDisplay to tell instances
		/// apart.
		/// </summary>
		private string _debugInfo;

		public Context ApplicationContext { get; set; }

		public override string BaseUrl
		{
			get
			{
				return "file:///android_asset/";
			}
		}

		public GardariaAndroidEnvironment (Context applicationContext)
		{
			ApplicationContext = applicationContext;

			var random = new Random();
			_debugInfo = random.Next ().ToString ("X") + " ac=" + (ApplicationContext != null ? ApplicationContext.ToString() : "null");

			DeviceAndPlatform = "GooglePlay Android";
			AppMarketName = "Google Play";

			PackageName = applicationContext.PackageName;
			AppName = "ArDictP";

			// Package info is fetched here for the version name used below.
			var info = applicationContext.PackageManager.GetPackageInfo(applicationContext.PackageName, 0);
			RemoveAdsSku = "remove_ads";
			IsKitKatOrAbove = Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat;

			DeviceName = Build.Model;
			OsVersion = Build.VERSION.Release;
			AppVersion = info.VersionName;
			ScreenWidth = Resources.System.DisplayMetrics.WidthPixels;
			ScreenHeight = Resources.System.DisplayMetrics.HeightPixels;
			FirstStart = GetFirstAppStart(applicationContext);
		}

		private DateTime GetFirstAppStart(Context context)
		{
			var info = context.PackageManager.GetPackageInfo(context.PackageName, 0);
			// FirstInstallTime is milliseconds since the Unix epoch.
			return info.FirstInstallTime.FromUnixTime();
		}

		public static bool IsIceCreamSandwich
		{
			get
			{
				return Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich;
			}
		}

        protected override string GetCurrentLanguage()
        {
            return GardariaLocalizer.GetAppLanguage();
        }
    }
}
