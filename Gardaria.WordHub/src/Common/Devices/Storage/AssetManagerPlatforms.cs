/*
 * Opens bundled Android assets as streaming reads through the application context held in
 * GardariaAndroidEnvironment. It returns Stream.Null when there is no context or asset manager.
 */
using Android.Content;
using Gardaria.Common.Storage;
using Gardaria.Games.Shared;
using System.IO;

namespace Gardaria.Common.Devices.Storage {
    public class AssetManagerPlatforms : AssetManager {

        public AssetManagerPlatforms()
        {
        }

        public override Stream OpenFile(string filename)
        {
            Context context = GardariaAndroidEnvironment.ApplicationContext;
            if(context?.Assets != null)
            {
                return context.Assets.Open(filename, Android.Content.Res.Access.Streaming);
            }
        return Stream.Null;
        }
    }
}
