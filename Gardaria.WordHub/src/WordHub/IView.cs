using Gardaria.Games;
using Gardaria.Games.ViewModel;

namespace Gardaria.WordHub
{
    /// <summary>
    /// A screen that the IViewer can display, together with its pause and resume lifecycle.
    /// </summary>
    public interface IView
    {
        WordHubGameFlow GameFlow { get; set; }

        /// <summary>
        /// Forces a full screen ad to be shown when view is displayed.  Should be set before/during View(...) call
        /// </summary>
        bool ShowFullScreenAd { get; set; }

        void OnViewShow();
        void ViewUnloaded();
        void Pause();
        void Resume();
    }

    public interface IView<out TViewModel> : IView where TViewModel : BaseNavigatingViewModel
    {
        TViewModel ViewModel { get; }
    }
}
