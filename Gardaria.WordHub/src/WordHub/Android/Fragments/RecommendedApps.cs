/*
 * Inflates the recommended-apps layout once and caches it. It hands the view model's
 * RecommendedApps to the ButtonsContainer inside it, which displays them. Later OnCreateView calls
 * return the cached view without assigning the buttons again.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Android.Adapters;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Fragments
{
    /// <summary>
    /// Recommended apps.
    /// </summary>
    public class RecommendedApps : BaseFragment<RecommendedAppsViewModel>
    {
        private global::Android.Views.View _view;

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (_view == null)
            {
                _view = inflater.Inflate(Resource.Layout.RecommendedApps, container, false);
                ButtonsContainer buttonsContainer = _view.FindViewById<ButtonsContainer>(Resource.Id.recommended_apps_container);
                // The container is given the collection at creation time only.
                buttonsContainer.Buttons = ViewModel.RecommendedApps;
            }
            return _view;
        }
    }
}
