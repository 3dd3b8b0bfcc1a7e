/*
 * Inflates the home layout on the first OnCreateView and returns that same view on later calls,
 * wiring the new-game and menu buttons to the view model and adding one ButtonsContainer per
 * displayed section. The containers are also kept in a list so OnDestroy can release each one.
 * OnDestroy then disposes and clears the view, so a later OnCreateView builds everything again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.ViewModel.Menu;
using Gardaria.WordHub.Android.Fragments;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.Games.WordHub.Droid.Fragments
{
    /// <summary>
    /// Home screen of a signed-in player: the new-game and menu buttons, then one ButtonsContainer
    /// per game section (challenges, your turn, waiting, saved, completed, friends) in the
    /// sections' Order. Each container follows its section's changes and hides while it is empty.
    /// </summary>
    public class GameMenu : BaseFragment<GameMenuViewModel>
    {
        private View _view;
        /// <summary>
        /// Holds every container added in OnCreateView, so OnDestroy can call OnDestroy on each
        /// one.
        /// </summary>
        private readonly List<ButtonsContainer> _containers = new List<ButtonsContainer>();

        public GameMenu()
        {
        }

        protected GameMenu(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Building only while _view is null keeps the click handlers and section containers
            // from being added twice when OnCreateView runs again on the same instance.
            if (_view == null)
            {
                _view = inflater.Inflate(Resource.Layout.gamemenu, container, false);
                // Clicks tolerate a missing view model, but the section loop below reads
                // ViewModel.Games directly, so the view model must be set before the first
                // OnCreateView.
                _view.FindViewById(Resource.Id.gamemenu_new_game).Click += (s, e) => ViewModel?.OnNewGameClicked();
                _view.FindViewById(Resource.Id.gamemenu_achievements).Click += (s, e) => ViewModel?.OnButtonClicked("Achievement");
                _view.FindViewById(Resource.Id.gamemenu_ranking).Click += (s, e) => ViewModel?.OnButtonClicked("Ranking");
                _view.FindViewById(Resource.Id.gamemenu_statistics).Click += (s, e) => ViewModel?.OnButtonClicked("Statistics");
                var sections = _view.FindViewById<LinearLayout>(Resource.Id.gamemenu_sections);
                // Sections ordered NotDisplayed are skipped and the rest sorted by ascending
                // Order; sections with Order 3, 1 and 2 give containers in the order 1, 2, 3.
                foreach (var section in ViewModel.Games.Values.Where(x => x.Order != GameSection.NotDisplayed).OrderBy(x => x.Order))
                {
                    var buttons = new ButtonsContainer(Activity, section);
                    _containers.Add(buttons);
                    // Each container takes the full width and only the height of its content.
                    sections.AddView(buttons, new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                }
            }
            return _view;
        }

        public override void OnDestroy()
        {
            // Containers are released before the view that holds them is disposed.
            foreach (var buttons in _containers)
            {
                buttons.OnDestroy();
            }
            _containers.Clear();
            _view?.Dispose();
            // Clearing the field makes the next OnCreateView inflate and wire a fresh view.
            _view = null;
            base.OnDestroy();
        }
    }
}
