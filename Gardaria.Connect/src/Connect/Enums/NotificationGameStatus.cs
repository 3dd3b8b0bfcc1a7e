/*
 * Bit flags that are powers of two, so they combine: IsFinished | IsWon is 9.
 */
using System;

namespace Gardaria.Connect.Enums
{
    [Flags]
    public enum NotificationGameStatus : short
    {
        IsFinished = 1,
        IsGaveUp = 2,
        IsExpired = 4,
        IsWon = 8,
        IsDraw = 16
    }
}
