/*
 * Contract for objects that raise a single untyped event when their state changes; PlayerInfo
 * implements it.
 */
using System;
namespace Gardaria
{
    public interface INotifyObjectChanged
    {
        event EventHandler ObjectChanged;
    }
}
