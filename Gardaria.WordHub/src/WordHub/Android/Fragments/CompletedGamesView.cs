/*
 * Shows a list of games from a GameListViewModel, reusing the fragment layout with its persistent
 * header and footer hidden. The view and adapter are built once and kept across OnCreateView
 * calls, then released in OnDestroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Adapters;

namespace Gardaria.WordHub.Android.Fragments
{
	public class CompletedGamesView : BaseFragment<GameListViewModel>
	{
		ListView _gamesView;
        private View _view;
        private GamesListAdapter _gamesListAdapter;

        public CompletedGamesView ()
		{
		}

		protected CompletedGamesView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Returns the cached view on later calls, so the adapter is built only once and keeps
			// the ViewModel it was given then.
			if (_view == null) 
            {
				_view = inflater.Inflate (Resource.Layout.fragment_game_list, container, false);
                _gamesView = _view.FindViewById<ListView>(Resource.Id.gameslist);

				// The shared layout has a header and footer this screen hides, so only the list
				// remains.
				var header = _view.FindViewById<View>(Resource.Id.persistent_header);
				header.Visibility = ViewStates.Gone;
                var bottomHeader = _view.FindViewById<View> (Resource.Id.persistent_footer);
                bottomHeader.Visibility = ViewStates.Gone;

                _gamesListAdapter = new GamesListAdapter(Activity.ApplicationContext, ViewModel);
				_gamesView.Adapter = _gamesListAdapter;
            }
			return _view;
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			ReleaseResources ();
		}

		/// <summary>
		/// Detaches the adapter from the list before clearing and disposing it, so the list no
		/// longer points at a disposed adapter; safe to call again because each step checks for
		/// null.
		/// </summary>
		public void ReleaseResources ()
		{
			_view = null;
			if (_gamesView != null)
				_gamesView.Adapter = null;
            if (_gamesListAdapter != null)
            {
                _gamesListAdapter.Clear();
                _gamesListAdapter.Dispose();
                _gamesListAdapter = null;
            }
        }
	}
}
