/*
 * Caches objects in a data-contract-serializable map from type to id to object, creating each
 * type's inner dictionary on first access.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Gardaria.Data
{
    [DataContract]
    public class CacheManager
    {
        [DataMember]
        Dictionary<Type, Dictionary<int, Object>> _objects { get; set; }

        public CacheManager()
        {
            _objects = new Dictionary<Type, Dictionary<int, Object>>();
        }

        public T Get<T>(int id) where T : class
        {
            var type = typeof(T);
            if (GetObjects(type).ContainsKey(id))
            {
                return _objects[type][id] as T;
            }
            return null;
        }

        public object Get(Type type, int id)
        {
            if (GetObjects(type).ContainsKey(id))
            {
                return _objects[type][id];
            }

            return null;
        }

        public void Add<T>(int id, T entity)
        {
            // Keyed by the static type T, not the runtime type, so Add<object>(1, x) is not found
            // by Get<Foo>(1). An existing id is overwritten.
            GetObjects(typeof(T))[id] = entity;
        }

        public Dictionary<int, Object> GetObjects(Type t)
        {
            // Lookups create an empty entry too, so even a Get adds its type to the map.
            if (!_objects.ContainsKey(t))
            {
                _objects[t] = new Dictionary<int, Object>();
            }
            return _objects[t];
        }
    }
}
