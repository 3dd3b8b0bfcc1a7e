/*
 * Binds the Games of the game list view model to WordhubButton rows and refreshes the list when
 * the view model raises LoadingCompleted. Every button it creates is kept in _views so that Clear
 * can unsubscribe from the view model and dispose them. After Clear, the adapter no longer reacts
 * to loading.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Adapters
{
    using Core;

    public class GamesListAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly GameListViewModel _viewModel;
        public List<global::Android.Views.View> _views = new List<global::Android.Views.View>();

        public GamesListAdapter(Context context, GameListViewModel viewModel)
        {
            _context = context;
            _viewModel = viewModel;
            _viewModel.LoadingCompleted += _viewModel_LoadingCompleted;
        }

        protected GamesListAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private void _viewModel_LoadingCompleted(object sender, EventArgs e)
        {
            NotifyDataSetChanged();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            WordhubButton v = convertView as WordhubButton;
            if (v == null)
            {
                v = new WordhubButton(_context);
                // Only newly created buttons are recorded here; recycled ones are already in the
                // list.
                _views.Add(v);
            }
            // ViewModel is assigned on every call because a recycled button may have shown a
            // different game.
            v.ViewModel = _viewModel.Games[position];
            return v;
        }

        public override int Count
        {
            get
            {
                return _viewModel.Games.Count;
            }
        }

        public void Clear()
        {
            _viewModel.LoadingCompleted -= _viewModel_LoadingCompleted;
            for (int i = 0; i < _views.Count; i++)
            {
                _views[i].Dispose();
                _views[i] = null;
            }
            _views.Clear();
            // Requests a collection of generation 0 only, right after the buttons' Java peers are
            // released.
            GC.Collect(0);
        }
    }
}
