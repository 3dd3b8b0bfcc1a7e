/*
 * Turns strings into MainPageTileType values by scanning the enum members found through
 * reflection. GetFromString matches the text of a member's StringValue attribute,
 * GetFromStringExactly matches the member name, and both return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Gardaria.Connect
{
    public sealed class MainPageTileTypeExtension
    {
        public static MainPageTileType? GetFromString(string str)
        {
            foreach (MainPageTileType mainPageTileType in GetValues(MainPageTileType.WorldOfTheDay))
            {
                // The comparison is ordinal and case-sensitive; a null str throws
                // NullReferenceException, and members without the attribute never match.
                if (str.Equals(mainPageTileType.GetStringValue()))
                {
                    return mainPageTileType;
                }
            }
            return null;
        }

        public static MainPageTileType? GetFromStringExactly(string str)
        {
            foreach (MainPageTileType mainPageTileType in GetValues(MainPageTileType.WorldOfTheDay))
            {
                if (str.Equals(mainPageTileType.ToString()))
                {
                    return mainPageTileType;
                }
            }
            return null;
        }

        /// <summary>
        /// The argument only supplies the enum type. The enum's value__ field fails TryParse and is
        /// skipped, leaving one entry per named member.
        /// </summary>
        public static List<MainPageTileType> GetValues(MainPageTileType e)
        {
            var enumValues = new List<MainPageTileType>();
            foreach (FieldInfo fieldInfo in e.GetType().GetRuntimeFields())
            {
                MainPageTileType enumValue;
                if (Enum.TryParse<MainPageTileType>(fieldInfo.Name, false, out enumValue))
                {
                    enumValues.Add(enumValue);
                }
            }
            return enumValues;
        }
    }
}
