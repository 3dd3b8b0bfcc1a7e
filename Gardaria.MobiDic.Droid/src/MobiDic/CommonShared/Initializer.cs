/*
 * Wires up the app once on Android start-up. It stores the activity and context, binds key-value
 * storage to SharedPreferences, installs the Android logger and environment, identifies the
 * installation to the logger, and then registers factories for the platform services. The
 * environment creator is assigned just before Environment.Current is first read. Each storage
 * group maps to a private SharedPreferences file of the same name.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Gardaria.Commons;
using Gardaria.Commons.Log;
using Gardaria.Commons.Storage;
using Gardaria.Commons.Utilities;
using Gardaria.Core;
using Gardaria.Core.Purchases;
using Gardaria.MobiDic.CommonShared.Android;
using Gardaria.MobiDic.Droid;
using Gardaria.MobiDic.Droid.Ads;
using Gardaria.MobiDic.Droid.Platform;
using Environment = Gardaria.Core.Environment;

namespace Gardaria.MobiDic.CommonShared
{
    public static class Initializer
    {
        #region Android initialization
        private static Activity _activity;
        private static Context _context;

        /// <summary>
        /// The factories below read the static _activity when they are invoked, so calling this
        /// method again changes the activity that newly built services receive.
        /// </summary>
        public static void AndroidInitialization(Activity activity, Context context)
        {
            _activity = activity;
            _context = context;

            SimpleStorageHelper.SetContext(_context);
            Infrastructure.InitializeStorage(context.PackageName);

            Logger.Initialize(APP_NAME, new AndroidLogger(_context));
            Environment.EnvironmentCreator = () => new GardariaAndroidEnvironment(_context);
            var firstLaunchUnix = Environment.Current.FirstStart.GetUnixTimestamp().ToString();
            // Joins the app name and the first-start Unix timestamp with an underscore: app name X
            // and timestamp T give X_T.
            var identifier = Environment.Current.AppName + "_" + firstLaunchUnix;
            // IsAddFree is sent as the string 1 or 0, based on whether the remove-ads purchase was
            // bought.
            var data = new Dictionary<string, string>
            {
                {"name", identifier},
                {"IsAddFree", Environment.Current.ApplicationSettings.IsRemoveAdsBought ? "1" : "0"},
                {"AppCode", APP_NAME}
            };
            Logger.Identify(Environment.Current.AppName + "_" + Environment.Current.DeviceAndPlatform + ", FirstLaunch: " + firstLaunchUnix, data);

            // Each service is passed as a factory, so none of them is built here.
            Infrastructure.Initialize(
                () => new AndroidSharer(_activity),
                () => new AndroidInAppPurchases(_activity),
                () => new AndroidAdManager(_activity),
                () => new AndroidSoundManager(_activity),
                () => new AndroidNotifier(_activity));
        }

        /// <summary>
        /// Used both as the logger's app name and as the AppCode value in the identify data.
        /// </summary>
        private static readonly string APP_NAME = "ArDictP";
        #endregion
    }

    public class SimpleStorageHelper
    {
        /// <summary>
        /// Replaces the group factory, so each later EditGroup(name) call yields a new
        /// DroidSimpleStorage bound to this context.
        /// </summary>
        public static void SetContext(Context context)
        {
            SimpleStorage.EditGroup = name => new DroidSimpleStorage(name, context);
        }
    }

    public class DroidSimpleStorage : SimpleStorage
    {
        private ISharedPreferences Prefs { get; set; }

        public DroidSimpleStorage(string groupName, Context c) : base(groupName)
        {
            // Opens one private SharedPreferences file per group name. _serializer is the base
            // class's field, set here to the Base64 DataContract serializer.
            Prefs = c.GetSharedPreferences(groupName, FileCreationMode.Private);
            _serializer = new GardariaDataContractSerializer();
        }

        public override string Get(string key)
        {
            // Returns null when the key is absent.
            return Prefs.GetString(key, null);
        }

        public override void Put(string key, string value)
        {
            using (var editor = Prefs.Edit())
            {
                // Commit writes synchronously before returning, unlike Apply, which writes in the
                // background.
                editor.PutString(key, value).Commit();
            }
        }

        public override void Delete(string key)
        {
            using (var editor = Prefs.Edit())
            {
                // Putting a null string removes the key, so Get returns null afterwards.
                editor.PutString(key, null).Commit();
            }
        }
    }
}
