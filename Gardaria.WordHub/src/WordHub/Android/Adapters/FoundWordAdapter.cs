/*
 * Shows found words as single-line text rows with a colored background: each WordViewModel
 * supplies the text and the color, and the nested InputFieldWrapper builds and styles the
 * TextView. Row height and text size are both derived from the FoundWordHeight dimension. The word
 * list is held by reference, so Clear also empties the caller's list.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Android.Helpers;

namespace Gardaria.WordHub.Android.Adapters
{
    public class FoundWordAdapter : BaseAdapter
    {
        readonly Context _context;
        private IList<WordViewModel> _words;
        
        public FoundWordAdapter(Context context, IList<WordViewModel> foundWords)
        {
            _context = context;
            _words = foundWords;
        }

        protected FoundWordAdapter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        private void words_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyDataSetChanged();
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Hands back the word string for the position, while GetItemId returns 0 for every
            // row.
            return _words[position].Word;
        }

        public override long GetItemId(int position)
        {
            return 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            InputFieldWrapper inputFieldView;
            if (convertView == null)
                inputFieldView = new InputFieldWrapper(_context);
            else inputFieldView = (InputFieldWrapper) convertView;
            inputFieldView.SetWord(_words[position]);
            // Each row is 1.2 times FoundWordHeight tall, and the inner text view is exactly
            // FoundWordHeight, which leaves space around it. For example, 40 px gives 48 px rows.
            inputFieldView.LayoutParameters = new AbsListView.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)(_context.Resources.GetDimension(Resource.Dimension.FoundWordHeight) * 1.2));
            return inputFieldView;
        }

        public override int Count
        {
            get { return _words.Count; }
        }

        public void Clear()
        {
            _words.Clear();
        }

        private class InputFieldWrapper : RelativeLayout
        {
            private TextView _inputFieldView;
            private Color _backgroundColor;

            public InputFieldWrapper(Context context)
                : base(context)
            {
                _inputFieldView = new TextView(context);
                SetGravity(GravityFlags.Center);
                // Converts 3 dp to pixels. At density 2.0 this is 6 px of vertical padding and 12
                // px of horizontal padding.
                int padding = (int)(3 * Resources.DisplayMetrics.Density);
                _inputFieldView.SetPadding(2 * padding, padding, 2 * padding, padding);
                _inputFieldView.SetTextColor(Games.WordHub.ViewModel.FoundWordViewModel.FoundColors.ForegroundColor);
                _inputFieldView.SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
                var foundWordHeight = context.Resources.GetDimension(Resource.Dimension.FoundWordHeight);
                _inputFieldView.SetHeight((int) foundWordHeight);
                // Text size is set in raw pixels at 60% of the text view's height, e.g. 24 px when
                // FoundWordHeight is 40 px.
                _inputFieldView.SetTextSize(ComplexUnitType.Px, (int) (foundWordHeight*0.6));
                _inputFieldView.SetMaxLines(1);
                AddView(_inputFieldView);
            }

            protected InputFieldWrapper(IntPtr javaReference, JniHandleOwnership transfer)
                : base(javaReference, transfer)
            {
            }

            protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
            {
                // Height is 0 until the first layout, so SetWord cannot build the background
                // before then. The first real size change builds it here, passing half the new
                // height as the last argument, e.g. 24 for a 48 px view.
                if (oldh == 0)
                {
                    _inputFieldView.SetBackground(ViewHelpers.CreateDrawable(this.Resources, _backgroundColor, Color.Transparent, 0, h/2));
                }
                base.OnSizeChanged(w, h, oldw, oldh);
            }

            public void SetWord(WordViewModel viewModel)
            {
                _inputFieldView.Text = viewModel.Word;
                // The drawable is rebuilt only when the color changes and only once the view has a
                // height. Reused rows with the same color therefore keep their existing
                // background.
                if (_backgroundColor != viewModel.Color)
                {
                    _backgroundColor = viewModel.Color;
                    if (Height > 0)
                        _inputFieldView.SetBackground(ViewHelpers.CreateDrawable(this.Resources, _backgroundColor, Color.Transparent, 0, Height/2));
                }
            }
        }
    }
}
