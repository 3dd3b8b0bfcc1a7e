/*
 * Supplies the Android values of the shared Environment, all read once in the constructor from the
 * given context and the Build class. These are fixed store and app names plus the package, device
 * model, OS release, app version, screen pixels and first install time.
 */
using Android.Content;
using Android.Content.PM;
using Android.Hardware;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Gardaria.Commons.Log;
using Gardaria.Commons.Utilities;
using Gardaria.Core;
using Gardaria.MobileBook.Localization;
using Java.Util;
using System;
using System.Diagnostics;
using System.Diagnostics.Contracts;
using Uri = Android.Net.Uri;
using Android;
using Android.Telephony;
using Android.Media;
using Java.Lang;
using Java.Interop;
using Environment = Gardaria.Core.Environment;

namespace Gardaria.MobileBook.CommonShared.Android
{
    [DebuggerDisplay("AndroidGameCore = {_debugInfo}")]
    public class GardariaAndroidEnvironment : Environment
    {
        private string _debugInfo;

        public Context ApplicationContext { get; set; }

        /// <summary>
        /// Points at the APK's assets folder, the root for file URLs that load bundled content.
        /// </summary>
        public override string BaseUrl { get { return @"file:///android_asset/"; } }

        public GardariaAndroidEnvironment(Context applicationContext)
        {
            ApplicationContext = applicationContext;
            var random = new global::System.Random();
            // A random hex tag plus the context's string form, shown through DebuggerDisplay to
            // tell instances apart while debugging.
            _debugInfo = random.Next().ToString("X") + " ac=" + (ApplicationContext != null ? ApplicationContext.ToString() : "null");
            DeviceAndPlatform = "GooglePlay Android";
            AppMarketName = "Google Play";
            PackageName = applicationContext.PackageName;
            AppName = "GrammarDict";

            var packageInfo = applicationContext.PackageManager.GetPackageInfo(applicationContext.PackageName, 0);
            IsKitKatOrAbove = Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat;
            DeviceName = Build.Model;
            OsVersion = Build.VERSION.Release;
            AppVersion = packageInfo.VersionName;
            // Taken from the system resources, so these are the whole display's pixel size in the
            // orientation current at construction, not a window's size.
            ScreenWidth = global::Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
            ScreenHeight = global::Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;
            FirstStart = GetFirstAppStart(applicationContext);
        }

        private DateTime GetFirstAppStart(Context context)
        {
            // FirstInstallTime stays the same across app updates, so FirstStart marks the original
            // install.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).FirstInstallTime.FromUnixTime();
        }

        public static bool IsIceCreamSandwich { get { return Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich; } }

        protected override string GetCurrentLanguage()
        {
            return GardariaLocalizer.GetAppLanguage();
        }
    }
}
