/*
 * Handles properties whose JSON value is itself a JSON document held in a string. Writing
 * serializes the value and emits the resulting text as a string. Reading parses that string's text
 * again into the target type.
 */
using System;
using Newtonsoft.Json;

namespace Gardaria.Connect
{
    public class RawJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(JsonConvert.SerializeObject(value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Only tokens that have a scalar Value are parsed; a null token, or an object or array
            // token whose Value is null, yields null.
            if (reader != null && reader.Value != null)
            {
                return JsonConvert.DeserializeObject(reader.Value.ToString(), objectType);
            }
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        public override bool CanRead { get { return true; } }
    }
}
