/*
 * Turns objects into Base64 text of DataContractSerializer XML and back, so that storage holding
 * only strings can keep them. Both Serialize overloads swallow every exception and return null,
 * while Deserialize catches nothing, so bad Base64 or XML throws to the caller.
 */
using System;
using System.Runtime.Serialization;
using System.IO;
using Gardaria.Commons;

namespace Gardaria.Games.CommonShared
{
    public class GardariaDataContractSerializer : ISerializer
    {
        public GardariaDataContractSerializer()
        {
        }

        /// <summary>
        /// Serializes against the static type T, so a derived instance passed as a base T must be a
        /// known type, or the call returns null.
        /// </summary>
        public string Serialize<T>(T obj)
        {
            using (var stream = new MemoryStream())
            {
                try
                {
                    new DataContractSerializer(typeof(T)).WriteObject(stream, obj);
                    return Convert.ToBase64String(stream.ToArray());
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Works like the generic overload, but the contract type is chosen at run time.
        /// </summary>
        public string Serialize(object obj, Type type)
        {
            using (var stream = new MemoryStream())
            {
                try
                {
                    new DataContractSerializer(type).WriteObject(stream, obj);
                    return Convert.ToBase64String(stream.ToArray());
                }
                catch
                {
                    return null;
                }
            }
        }

        public T Deserialize<T>(string str)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(str)))
            {
                var serializer = new DataContractSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }
    }

}
