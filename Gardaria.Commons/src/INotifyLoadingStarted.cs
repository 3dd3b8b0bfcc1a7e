/*
 * Exposes an event raised when a loading operation begins.
 */
using System;


namespace Gardaria
{
    public interface INotifyLoadingStarted
    {
        event EventHandler LoadingStarted;
    }
}
