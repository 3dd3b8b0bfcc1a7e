/*
 * Reads a string attribute and, when it has the form #{key}, replaces it with the localized
 * resource string for that key; other values, including null or blank ones, are returned
 * unchanged.
 */
using Android.Content.Res;
using System;

namespace Gardaria.Games.Shared
{
    public static class GardariaTypedArrayHelper
    {
        public static string GetGardariaString(this TypedArray typedArray, int index)
        {
            var value = typedArray.GetString(index);
            if (!string.IsNullOrWhiteSpace(value) && value.StartsWith("#{") && value.EndsWith("}"))
            {
                // Example: "#{Title}" has length 8, so Substring(2, 5) yields "Title".
                value = value.Substring(2, value.Length - 3); //start after #{ and remove }
                value = Gardaria.WordHub.Common.GardariaResources.Current.GetString(value);
            }
            return value;
        }
    }
}
