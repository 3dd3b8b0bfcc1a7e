/*
 * Feeds a list view with one FoundRowView per entry of the round view model's FoundWords, and
 * sends a tap on a word in any row back to the view model's OnWordSelected. Callers invoke Update
 * after FoundWords changes, so the list reads Count again and redraws.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Android.Views;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub.Common;
using TinyIoC;

namespace Gardaria.WordHub.Android.Adapters
{
    public class AnswersAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly RoundInfoViewModel _viewModel;

        public AnswersAdapter(Context context, RoundInfoViewModel viewModel)
        {
            _context = context;
            _viewModel = viewModel;
        }

        protected AnswersAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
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
            FoundRowView v;
            if (convertView == null)
            {
                v = new FoundRowView(_context);
                // The click handler is attached only when a row is first built. A recycled row
                // already carries it, so reusing rows adds no duplicate handlers.
                v.WordViewClick += rowView_WordViewClick;
            }
            else v = (FoundRowView)convertView;
            // When FoundWords is null or shorter than the position, the row is returned without
            // new answers and keeps whatever a recycled row showed.
            if (_viewModel.FoundWords != null && _viewModel.FoundWords.Count > position)
                v.SetAnswers(_viewModel.FoundWords[position]);
            return v;
        }

        private void rowView_WordViewClick(object sender, FoundWordEventArgs e)
        {
            _viewModel.OnWordSelected(e.Word);
        }

        public override int Count
        {
            get
            {
                return _viewModel.FoundWords.Count;
            }
        }

        internal void Update()
        {
            NotifyDataSetChanged();
        }
    }
}
