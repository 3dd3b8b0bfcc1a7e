/*
 * Exposes an event raised when a loading operation finishes.
 */
using System;


namespace Gardaria
{
    public interface INotifyLoadingCompleted
    {
        event EventHandler LoadingCompleted;
    }
}
