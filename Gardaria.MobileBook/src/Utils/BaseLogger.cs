/*
 * Gives logger subclasses one shared test for whether a tracked event opens an article, a term or
 * a quiz result.
 */
using Gardaria.Commons.Log;

namespace Gardaria.MobileBook.Utils
{
    public class BaseLogger
    {
        protected bool IsNavigationEvent(TrackEvent ev)
        {
            return ev == TrackEvent.OpenArticle ||
                   ev == TrackEvent.OpenArticleTerm ||
                   ev == TrackEvent.OpenUserQuizResult ||
                   ev == TrackEvent.OpenUserQuizResultTerm;
        }
    }
}
