/*
 * Defines a string key-value store whose subclasses implement Put, Get and Delete; a null from Get
 * means the key is absent. The base class layers typed accessors on top of these. It writes dates
 * in the round-trip "o" format, ints as decimal text, bools as "1" or "0", and other values
 * through the ISerializer in _serializer. It also wraps calls in Task.Run with
 * ConfigureAwait(false) for async use. Typed getters return a fallback for a missing key. GetInt
 * and Get<T> also return it for unreadable text, while GetDateTime lets the parse exception
 * through.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Gardaria.Commons.Storage
{
    public abstract class SimpleStorage
    {
        /// <summary>
        /// When this is left null, object values reach Put as null and Get&lt;T&gt; returns
        /// default(T), because the serialize helpers return null or default without it.
        /// </summary>
        protected ISerializer _serializer;
        protected string Group { get; set; }

        protected SimpleStorage(string groupName)
        {
            Group = groupName;
        }

        /// <summary>
        /// XORs the integer with a fixed constant and returns the result as decimal text, so 0
        /// gives "454768". Parsing that text and XORing it again with the same constant restores
        /// the input.
        /// </summary>
        public static string GetXor(int i)
        {
            i ^= 454768;
            return i.ToString();
        }

        /// <summary>
        /// Settable static factory from a string to a storage instance; it is null until assigned.
        /// </summary>
        public static Func<string, SimpleStorage> EditGroup { get; set; }

        public abstract void Put(string key, string value);
        public abstract string Get(string key);
        public abstract void Delete(string key);

        public string Get(string key, string defaultValue)
        {
            return Get(key) ?? defaultValue;
        }

        public bool HasKey(string key)
        {
            // Any key for which Get returns null counts as absent.
            return Get(key) != null;
        }

        public async Task PutAsync(string key, string value)
        {
            await Task.Run(() =>
            {
                Put(key, value);
            }).ConfigureAwait(false);
        }

        public async Task<string> GetAsync(string key)
        {
            return await Task.Run(() =>
            {
                return Get(key);
            }).ConfigureAwait(false);
        }

        public async Task<bool> HasKeyAsync(string key)
        {
            return await Task.Run(() =>
            {
                return HasKey(key);
            }).ConfigureAwait(false);
        }

        public async Task DeleteAsync(string key)
        {
            await Task.Run(() => 
            {
                Delete(key);
            }).ConfigureAwait(false);
        }

        public async Task PutAsync<T>(string key, T value)
        {
            await Task.Run(() => 
            {
                Put(key, value);
            }).ConfigureAwait(false);
        }

        public void Put<T>(string key, T value)
        {
            Put(key, SerializeObject(value));
        }

        public void PutDateTime(string key, DateTime value)
        {
            Put(key, value.ToString("o"));
        }

        public void PutInt(string key, int value)
        {
            Put(key, value.ToString());
        }

        public void PutBool(string key, bool value)
        {
            Put(key, value? "1" : "0");
        }
        /// <summary>
        /// If type is null, uses the runtime type of the value instead.
        /// </summary>
        public void Put(string key, object value, Type type)
        {
            // When both type and value are null, value.GetType() throws a NullReferenceException.
            if (type == null)
            {
                type = value.GetType();
            }
            Put(key, SerializeObject(value, type));
        }

        public async Task<T> GetAsync<T>(string key)
        {
            return await Task.Run(() =>
            {
                return Get<T>(key);
            }).ConfigureAwait(false);
        }

        public async Task<T> GetAsync<T>(string key, T defaultValue)
        {
            return await Task.Run(() =>
            {
                return Get<T>(key, defaultValue);
            }).ConfigureAwait(false);
        }

        public T Get<T>(string key)
        {
            var result = Get(key);
            
            if (result == null)
            {
                    return default(T);
            }
            // Deserialization errors of any kind are swallowed and returned as default(T), the
            // same result as a missing key.
            try
            {
                return DeserializeObject<T>(result);
            }
            catch (Exception)
            {
                return default(T);
            }
        }


        public DateTime GetDateTime(string key, DateTime defaultValue = default(DateTime))
        {
            var result = Get(key);
            
            if (result == null)
            {
                return defaultValue;
            }
            
            // Unlike in GetInt, malformed text is not caught here: Parse throws a FormatException.
            // RoundtripKind restores the Kind that the "o" format wrote.
            return DateTime.Parse(result, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            var result = Get(key);
            
            if (result == null)
            {
                return defaultValue;
            }
            var num = 0;
            
            // Text such as "abc", or a number outside the int range, falls back to defaultValue.
            if (!int.TryParse(result, out num))
            {
                return defaultValue;
            }
            return num;
        }

        public bool? GetBool(string key)
        {
            var result = Get(key);
            
            // Only "1" reads as true; any other stored text, such as "true", reads as false.
            return result == null ? (bool?) null : result == "1";
        }

        public bool GetBool(string key, bool defaultValue)
        {
            var result = Get(key);
            
            return result == null ? defaultValue : result == "1";
        }

        public T Get<T>(string key, T defaultValue)
        {
            // Calls Get twice. A stored value that fails to deserialize yields default(T), not
            // defaultValue.
            return HasKey(key) ? Get<T>(key) : defaultValue;
        }

        String SerializeObject(object o, Type type)
        {
            if (_serializer != null)
            {
                return _serializer.Serialize(o, type);
            }
            return null;
        }

        String SerializeObject<T>(T o)
        {
            if (_serializer != null)
            {
                return _serializer.Serialize(o);
            }
            return null;
        }

        T DeserializeObject<T>(string str)
        {
            if (_serializer != null)
            {
                return _serializer.Deserialize<T>(str);
            }
            return default(T);
        }
    }
}
