/*
 * Backs the shared SimpleStorage abstraction with Android SharedPreferences, using one private
 * preferences file per group name and storing string values.
 */
using Android.Content;
using Gardaria.Commons.Storage;
using Gardaria.Games.Shared;

namespace Gardaria.Games.CommonShared
{
    public class SimpleStorageHelper
    {
        /// <summary>
        /// Installs the factory that SimpleStorage.EditGroup uses, so asking for a group name
        /// yields a DroidSimpleStorage over that preferences file.
        /// </summary>
        public static void SetContext()
        {
            SimpleStorage.EditGroup = (name) => new DroidSimpleStorage(name);
        }
    }

    public class DroidSimpleStorage : SimpleStorage
    {
        ISharedPreferences Prefs { get; set; }

        public DroidSimpleStorage() : this("com.gardaria.core")
        {

        }

        /// <summary>
        /// Needs GardariaAndroidEnvironment.ApplicationContext to be set before construction; the
        /// base class's _serializer is set to the Base64 data contract serializer.
        /// </summary>
        public DroidSimpleStorage(string groupName) : base(groupName)
        {
            Context context = GardariaAndroidEnvironment.ApplicationContext;
            Prefs = context.GetSharedPreferences(groupName, FileCreationMode.Private);

            _serializer = new GardariaDataContractSerializer();
        }

        public override string Get(string key)
        {
            return Prefs.GetString(key, null);
        }

        public override void Put(string key, string value)
        {
            // Commit writes synchronously on the calling thread before the editor is disposed.
            using (var editor = Prefs.Edit())
            {
                editor.PutString(key, value).Commit();
            }
        }

        public override void Delete(string key)
        {
            using (var editor = Prefs.Edit())
            {
                editor.PutString(key, null).Commit();
            }
        }
    }
}
