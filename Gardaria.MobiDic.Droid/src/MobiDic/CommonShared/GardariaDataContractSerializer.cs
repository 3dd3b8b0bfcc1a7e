/*
 * Turns objects into Base64 text by writing DataContractSerializer XML into a memory stream, and
 * turns that text back into objects, so they can be stored as plain strings. Serialize returns
 * null on failure, while Deserialize lets null, malformed Base64 or bad XML throw.
 */
using System.Runtime.Serialization;
using Gardaria.Commons;
using System.IO;
using System;

namespace Gardaria.MobiDic.CommonShared
{
    public class GardariaDataContractSerializer : ISerializer
    {
        public GardariaDataContractSerializer ()
        {
        }

        /// <summary>
        /// The contract is built from the static type T, so a runtime subtype that is not a known
        /// type fails and yields null. The overload below takes the type explicitly.
        /// </summary>
        public string Serialize<T> (T obj)
        {
            using (var ms = new MemoryStream ())
            {
                try
                {
                    var ser = new DataContractSerializer (typeof (T));
                    ser.WriteObject (ms, obj);
                    return Convert.ToBase64String (ms.ToArray ());
                }
                catch
                {
                    return null;
                }
            }
        }

        public string Serialize (object obj, Type type)
        {
            using (var ms = new MemoryStream ())
            {
                try
                {
                    var ser = new DataContractSerializer (type);
                    ser.WriteObject (ms, obj);
                    return Convert.ToBase64String (ms.ToArray ());
                }
                catch
                {
                    return null;
                }
            }
        }

        public T Deserialize<T> (string str)
        {
            using (var ms = new MemoryStream (Convert.FromBase64String (str)))
            {
                // Expects the output of Serialize for the same type. The stream is disposed after
                // ReadObject returns.
                return (T)new DataContractSerializer (typeof (T)).ReadObject (ms);
            }
        }
    }
}
