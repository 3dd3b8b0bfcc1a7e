/*
 * Shows the view model's Players in a ListView through a ButtonListAdapter, inflating the layout
 * once and reusing it whenever OnCreateView runs again. OnStart, and the fragment being unhidden,
 * both call ViewModel.Update. The view model's LoadingCompleted event then refreshes the adapter,
 * so reloaded data reaches the list through that event. Clear lets the owner wipe the list,
 * redrawing its rows and emptying the adapter.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Android.Views.InputMethods;

using Gardaria.Games.ViewModel.Screens;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Android.Adapters;
using Gardaria.WordHub.Android.Helpers;
using Android.Views;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Fragments
{
    /// <summary>
    /// Player list.
    /// </summary>
    public class PlayerList : BaseFragment<PlayerListViewModel>
    {
        /// <summary>
        /// List that shows the player rows. Its Adapter is compared against _buttonListAdapter
        /// before any refresh.
        /// </summary>
        private ListView _usersList;
        private global::Android.Views.View _view;
        
        ButtonListAdapter _buttonListAdapter;
        
        private global::Android.Views.View _findTfdFriends;
        private global::Android.Views.View _noResults;
        
        ButtonListAdapter _searchListAdapter;

        public PlayerList()
        {
        }

        protected PlayerList(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        #region Lifecycle

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, global::Android.OS.Bundle savedInstanceState)
        {
            // Inflation, adapter creation and the LoadingCompleted subscription happen only once
            // per fragment instance. A recreated view therefore does not attach the handler a
            // second time.
            if (_view == null)
            {
                _view = inflater.Inflate(Resource.Layout.PlayerListPageLayout, container, false);
                _usersList = _view.FindViewById<ListView>(Resource.Id.player_list_container);
                _findTfdFriends = _view.FindViewById<global::Android.Views.View>(Resource.Id.tfd_friends_container);
                
                _buttonListAdapter = new ButtonListAdapter(Activity, ViewModel.Players);
                _usersList.Adapter = _buttonListAdapter;

                _noResults = _view.FindViewById<global::Android.Views.View>(Resource.Id.no_results);

                // Both the friends container and the no-results view start out hidden.
                _findTfdFriends.Visibility = ViewStates.Gone;
                _noResults.Visibility = ViewStates.Gone;
                ViewModel.LoadingCompleted += ViewModel_LoadingCompleted;
            }
            return _view;
        }

        private void ViewModel_LoadingCompleted(object sender, EventArgs e)
        {
            // Refreshes only while the player adapter is the one attached to the list. A load that
            // finishes while another adapter is shown leaves the list alone.
            if (_usersList.Adapter != _buttonListAdapter)
            {
                return;
            }
            _buttonListAdapter.Update();
        }

        public override void OnStart()
        {
            base.OnStart();
       
            UpdateView();
        }

        public override void OnHiddenChanged(bool hidden)
        {
            base.OnHiddenChanged(hidden);
            // OnHiddenChanged runs when a fragment transaction shows or hides this fragment, so
            // data is reloaded only when the fragment becomes visible again.
            if (!hidden)
            {
                UpdateView();
            }
        }
       
        private void UpdateView()
        {
            ViewModel.Update();
        }

       
        #endregion

        #region private methods

        private void HideKeyboard()
        {
            // With no focused view there is no window token to pass to the input method manager.
            if (Activity.CurrentFocus == null) return;
            var imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
            imm.HideSoftInputFromWindow(Activity.CurrentFocus.WindowToken, 0);
        }

        public void Clear()
        {
            // Redraws the visible rows before the adapter's data is emptied.
            _usersList.InvalidateViews();

            _buttonListAdapter.Clear();
        }
        #endregion
    }
}
