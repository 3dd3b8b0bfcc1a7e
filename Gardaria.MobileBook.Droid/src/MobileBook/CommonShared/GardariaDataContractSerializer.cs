/*
 * Turns objects into Base64 text of their DataContractSerializer XML and back again, so the result
 * can be stored as a plain string.
 */
using Gardaria.Commons;
using Gardaria.MobileBook.CommonShared;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Gardaria.MobileBook.CommonShared
{
    public class GardariaDataContractSerializer : ISerializer
    {
        public GardariaDataContractSerializer()
        {
        }

        /// <summary>
        /// Uses the declared T, not the runtime type. Any failure, such as a type the contract
        /// serializer cannot handle, returns null instead of throwing.
        /// </summary>
        public string Serialize<T>(T obj)
        {
            using (var ms = new MemoryStream())
            {
                try
                {
                    var dataContractSerializer = new DataContractSerializer(typeof(T));
                    dataContractSerializer.WriteObject(ms, obj);
                    return Convert.ToBase64String(ms.ToArray());
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Lets the caller name the contract type, e.g. the object's runtime type when T would only
        /// be a base class or object.
        /// </summary>
        public string Serialize(object obj, Type type)
        {
            using (var ms = new MemoryStream())
            {
                try
                {
                    var dataContractSerializer = new DataContractSerializer(type);
                    dataContractSerializer.WriteObject(ms, obj);
                    return Convert.ToBase64String(ms.ToArray());
                }
                catch
                {
                    return null;
                }
            }
        }

        public T Deserialize<T>(string str)
        {
            // There is no catch here: a null or non-Base64 string, or XML of another contract,
            // throws to the caller.
            using (var stream = new MemoryStream(Convert.FromBase64String(str)))
            {
                var dataContractSerializer = new DataContractSerializer(typeof(T));
                return (T)dataContractSerializer.ReadObject(stream);
            }
        }
    }
}
