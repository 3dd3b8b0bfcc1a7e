/*
 * Converts objects to and from strings, optionally for an explicitly given type.
 */
using System;

namespace Gardaria.Commons
{
    public interface ISerializer
    {
        String Serialize<T>(T obj);
        String Serialize(Object obj, Type type);
        T Deserialize<T>(String str);
    }
}
