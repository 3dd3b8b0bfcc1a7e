/*
 * Wires the shared core to Android once at startup. It stores the activity and context, points
 * storage and logging at Android, and registers the Android environment factory. Then it
 * identifies the install to the logger and registers factories for sharing, sound and
 * notifications.
 */
using Gardaria.Commons;
using Gardaria.Commons.Log;
using Gardaria.Commons.Storage;
using Gardaria.Commons.Utilities;
using Gardaria.Core;
using Gardaria.MobileBook.CommonShared.Android;
using Gardaria.MobileBook.Droid;
using Gardaria.MobileBook.Droid.Flurry;
using Gardaria.MobileBook.Droid.Platform;
using Gardaria.MobileBook.Localization;
using Java.Interop;
using Java.Net;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Environment = Gardaria.Core.Environment;

namespace Gardaria.MobileBook.CommonShared
{
    public static class Initializer
    {
        private static readonly string APP_NAME = "GrammarDict";

        private static global::Android.App.Activity _activity;
        private static global::Android.Content.Context _context;
        
        public static void AndroidInitialization(global::Android.App.Activity activity, global::Android.Content.Context context)
        {
            _activity = activity;
            _context = context;

            // Set first, so storage groups opened from here on are backed by Android shared
            // preferences for this context.
            SimpleStorageHelper.SetContext(_context);
            Infrastructure.InitializeStorage(context.PackageName);

            Logger.Initialize(APP_NAME, new AndroidLogger(_context));

            // Registered ahead of the Environment.Current reads below.
            Environment.EnvironmentCreator = () => new GardariaAndroidEnvironment(_context);

            // Tags this install by its first-install time, e.g. "GrammarDict_" followed by the
            // Unix timestamp when Current is the Android environment.
            var fStart = Environment.Current.FirstStart.GetUnixTimestamp().ToString();
            var appNameLaunch = Environment.Current.AppName + "_" + fStart;
            var customData = new Dictionary<string, string>()
            {
                { "name", appNameLaunch },
                { "IsAddFree", Environment.Current.ApplicationSettings.IsRemoveAdsBought ? "1" : "0" },
                { "AppCode", APP_NAME },
            };
            
            Logger.Identify(Environment.Current.AppName + "_" + Environment.Current.DeviceAndPlatform + ", FirstLaunch: " + fStart, 
                customData);

            // The lambdas read the static _activity when they are invoked, so a later call to this
            // method changes the activity used by objects created afterwards.
            Infrastructure.Initialize(() => new AndroidSharer(_activity), 
                () => new AndroidSoundManager(_activity), 
                () => new AndroidNotifier(_activity));
        }
    }
}
