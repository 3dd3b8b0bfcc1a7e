/*
 * Holds a check for whether a tracking event is a page activation, deactivation or lookup-page
 * show/hide.
 */
using Gardaria.Commons.Log;

namespace Gardaria.MobiDic.Utils
{
    public class BaseLogger
    {
        protected bool IsNavigationEvent(TrackEvent ev)
        {
            return ev == TrackEvent.ActivatePage || ev == TrackEvent.DeactivatePage || ev == TrackEvent.ShowLookupPage || ev == TrackEvent.HideLookupPage;
        }
    }
}
