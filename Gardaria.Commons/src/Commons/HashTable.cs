/*
 * Wraps a dictionary so that Put, Get and Remove each run under one shared lock. Put adds or
 * overwrites, Get returns default(TValue) for a missing key, and Remove ignores missing keys.
 */
using System.Collections.Generic;

namespace Gardaria.Commons
{
    public class HashTable<TKey, TValue>
    {
        private object lockObj = new object();
        private Dictionary<TKey, TValue> dictionary = new Dictionary<TKey, TValue>();

        public void Put(TKey key, TValue value)
        {
            lock (lockObj)
            {
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key] = value;
                    return;
                }
                dictionary.Add(key, value);
            }
        }

        public TValue Get(TKey key)
        {
            // A stored default value and a missing key look the same to callers, since both return
            // default.
            var value = default(TValue);
            lock (lockObj)
            {
                if (dictionary.ContainsKey(key))
                {
                    value = dictionary[key];
                }
            }
            return value;
        }

        public void Remove(TKey key)
        {
            lock (lockObj)
            {
                dictionary.Remove(key);
            }
        }
    }
}
