/*
 * Rating-prompt states; None, Later, RateLater and Never reuse earlier members' values.
 */
using Gardaria.Commons.Utilities;

namespace Gardaria.Core
{
    public enum RateStatus
    {
        WasNotShown,
        RemindLater,
        RemindNever,
        Rated,
        RateNow,
        None = WasNotShown,
        Later = RemindLater,
        RateLater = RemindLater,
        Never = RemindNever
    }
}
