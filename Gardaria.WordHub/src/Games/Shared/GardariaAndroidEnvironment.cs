/*
 * Supplies Android device details to the shared AppEnvironment. The constructor records the
 * platform label, device model, OS release and screen size in pixels. App version and first
 * install date are read from the PackageManager on first request and cached for later calls.
 * ApplicationContext and Activity are resolved from the TinyIoC container on every access, so they
 * must be registered before use. AnimatorScale reads the system animator duration scale once per
 * process, caching it in a static field, and reports 0 while the app's animation setting is off.
 */
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Gardaria.Commons.Utilities;
using Gardaria.Core;
using System;
using System.Diagnostics;

namespace Gardaria.Games.Shared
{
    [DebuggerDisplay("AndroidGameCore = {_debugInfo}")]
    public class GardariaAndroidEnvironment : AppEnvironment
    {
        private string _debugInfo;
        /// <summary>
        /// Makes InitializePackageInfo read the PackageManager only once per instance.
        /// </summary>
        private bool _packageInfoInitialized;
        /// <summary>
        /// Static, so one cached value serves every instance; null until first read.
        /// </summary>
        private static float? _animatorScale;

        public static Context ApplicationContext => TinyIoC.TinyIoCContainer.Current.Resolve<Context>();
        public static Android.App.Activity Activity => TinyIoC.TinyIoCContainer.Current.Resolve<Android.App.Activity>();

        public GardariaAndroidEnvironment()
        {
            DeviceAndPlatform = "GooglePlay Android";
            DeviceName = Build.Model;
            OsVersion = Build.VERSION.Release;
            ScreenWidth = Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels;
            ScreenHeight = Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels;
        }

        protected override string GetAppVersion()
        {
            InitializePackageInfo();
            return _appVersion;
        }

        protected override DateTime GetFirstAppStart()
        {
            InitializePackageInfo();
            // Falls back to today's date when no install time was stored.
            return _firstStart ?? DateTime.Today;
        }

        private void InitializePackageInfo()
        {
            if (_packageInfoInitialized) return;
            var context = ApplicationContext;
            // Flags 0 requests only the basic package information.
            var packageInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
            _appVersion = packageInfo.VersionName;
            _firstStart = packageInfo.FirstInstallTime.FromUnixTime();
            _packageInfoInitialized = true;
        }

        public static bool IsIceCreamSandwich => Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich; //4.0
        public static float AnimatorScale
        {
            get
            {
                // Checked before the cache so turning animations off takes effect at once, without
                // clearing the cached scale.
                if (!Gardaria.Core.AppEnvironment.Current.ApplicationSettings.AnimationOn) return 0;
                // Below 3.1 nothing is cached and the ?? at the end returns 0 on every call.
                if (!_animatorScale.HasValue && Build.VERSION.SdkInt >= BuildVersionCodes.HoneycombMr1) //3.1
                {
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1) //4.2
                    {
                        // The default 1 is used when the setting has never been written.
                        _animatorScale = Settings.Global.GetFloat(ApplicationContext.ContentResolver, Settings.Global.AnimatorDurationScale, 1);
                    }
                    else if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                    {
                        _animatorScale = Settings.System.GetFloat(ApplicationContext.ContentResolver, Settings.System.AnimatorDurationScale, 1);
                    }
                    else
                    {
                        // Versions from 3.1 up to before 4.1 cache 0, so later reads return it
                        // without querying.
                        _animatorScale = 0;
                        return 0;
                    }
                }
                return _animatorScale ?? 0f;
            }
        }
    }
}
