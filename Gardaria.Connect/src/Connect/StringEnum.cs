/*
 * Reads the text attached to an enum member through the StringValue attribute; GetStringValue
 * returns null when the member has none.
 */
using System;
using System.Reflection;

namespace Gardaria.Connect
{
    public static class StringEnum
    {
        public static string GetStringValue(this Enum value)
        {
            string output = null;
            // The field is looked up by the value's ToString name, so the value must be a single
            // named member; a combined flags value or an undefined number finds no field and
            // throws NullReferenceException.
            var attributes = value.GetType().GetRuntimeField(value.ToString()).GetCustomAttributes(typeof(StringValue), false) as StringValue[];
            if (attributes != null && attributes.Length > 0)
            {
                output = attributes[0].Value;
            }
            return output;
        }
    }

    public sealed class StringValue : Attribute
    {
        private readonly string _value;
        public StringValue(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
        }
    }
}
