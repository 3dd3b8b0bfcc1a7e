/*
 * Wraps a single read-only value of any type as event arguments.
 */
using System;

namespace Gardaria.MobiDic.Common
{
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
