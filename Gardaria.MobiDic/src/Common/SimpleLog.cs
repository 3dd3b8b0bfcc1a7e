/*
 * Static entry points for reporting an error message, with or without an exception.
 */
using System;

namespace Gardaria.MobiDic.Common
{
    public static class SimpleLog
    {
        public static void Error(string message)
        {
        }

        public static void Error(Exception e, string message)
        {
        }
    }
}
