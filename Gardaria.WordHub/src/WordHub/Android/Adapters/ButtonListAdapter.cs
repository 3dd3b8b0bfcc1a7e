/*
 * Presents a list of IButton view models as WordhubButton views and reuses recycled buttons. The
 * list passed in is kept by reference, so its owner changes that list and then calls Update to
 * make the view read Count again and rebind its rows.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Adapters
{
    public class ButtonListAdapter : BaseAdapter
    {
        LayoutInflater _layoutInflater;
        readonly Context _context;
        private IList<IButton> _players;
        Dictionary<WordhubButton, int> _positionsOnView = new Dictionary<WordhubButton, int>();

        protected ButtonListAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ButtonListAdapter(Context context, IList<IButton> players)
        {
            _context = context;
            _players = players;
            _layoutInflater = LayoutInflater.FromContext(_context);
        }

        public void Update()
        {
            NotifyDataSetChanged();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            WordhubButton v;
            var vm = _players[position];
            if (convertView == null)
                v = new WordhubButton(_context);
            else v = convertView as WordhubButton;

            // A recycled button already bound to this same view model only refreshes its display.
            // Otherwise the new model is assigned; for example, a button scrolled from item 3 to
            // item 7 gets item 7's model.
            if (v.ViewModel == vm)
                v.UpdateView();
            else v.ViewModel = vm;

            return v;
        }

        public override int Count
        {
            get { return _players.Count; }
        }

        public void Clear()
        {
        }
    }
}
