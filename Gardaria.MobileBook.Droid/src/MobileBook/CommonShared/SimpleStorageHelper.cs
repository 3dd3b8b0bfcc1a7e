/*
 * Backs the shared SimpleStorage with Android shared preferences. SetContext installs a factory
 * that opens one private preferences file per group name. Each get, put and delete then maps to a
 * single string entry in that file.
 */
using Android.Content;
using Gardaria.Commons.Storage;
using System.Text;

namespace Gardaria.MobileBook.CommonShared
{
    public class SimpleStorageHelper
    {
        public static void SetContext(Context context)
        {
            SimpleStorage.EditGroup = (name) => new DroidSimpleStorage(name, context);
        }
    }


    public class DroidSimpleStorage : SimpleStorage
    {
        private ISharedPreferences Prefs { get; set; }

        public DroidSimpleStorage(string groupName, Context c) : base(groupName)
        {
            Prefs = c.GetSharedPreferences(groupName, FileCreationMode.Private);
            // Assigns the base class's serializer field to the Base64 data-contract serializer.
            _serializer = new GardariaDataContractSerializer();
        }

        public override string Get(string key)
        {
            // A missing key returns null.
            return Prefs.GetString(key, null);
        }

        public override void Put(string key, string value)
        {
            using (var editor = Prefs.Edit())
            {
                // Commit writes synchronously before returning.
                editor.PutString(key, value).Commit();
            }
        }

        public override void Delete(string key)
        {
            using (var editor = Prefs.Edit())
            {
                // Writing null removes the key, so Get returns null afterwards.
                editor.PutString(key, null).Commit();
            }
        }
    }
}
