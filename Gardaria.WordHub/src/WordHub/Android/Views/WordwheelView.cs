/*
 * Hosts the word wheel's letters on a background drawable. Each letter is created through
 * CreateLetter and placed at its own PositionX and PositionY using left and top margins.
 * SetNewWord hands the layout callback the view's width, height and letter size. If the view has
 * no size yet, the callback is stored and run once from OnSizeChanged.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.WordHub.Droid;
using Gardaria.WordHub.Interfaces;

namespace Gardaria.WordHub.Android.Views
{
	public class WordwheelView : RelativeLayout, IWordWheelView
	{
		private Bitmap _wordwheelBitmap;
		private WordWheelCreator.LayoutUpdatedDelegate _delayedAction;

		RelativeLayout _wordwheel;

		protected WordwheelView (IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Init();
		}

		public WordwheelView(Context context)
			:base(context)
		{
			Init();
		}

		public WordwheelView(Context context, IAttributeSet attrs)
			:base(context, attrs)
		{
			Init();
		}

		public WordwheelView(Context context, IAttributeSet attrs, int defStyle)
			:base(context, attrs, defStyle)
		{
			Init();
		}

		void Init()
		{
			SetBackgroundResource(Resource.Drawable.wordwheel_bg);
			// The letters are added to this view itself; _wordwheel is simply a reference to it.
			_wordwheel = this;
		}

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged (w, h, oldw, oldh);

			int letterSize = Resources.GetDimensionPixelSize(Resource.Dimension.letter_size);

			// Runs on every resize; a stored layout action is run once and then cleared.
			if(_delayedAction != null)
			{
				var action = _delayedAction;
				_delayedAction = null;
				action(w, h, letterSize);
			}
		}

		public void RemoveLetter (ILetter letter)
		{
			_wordwheel.RemoveView(letter as View);
		}

		/// <summary>
		/// The letter is sized as a square of side size. Its margins from the top-left corner come
		/// from its precomputed position. The cast assumes letters made by CreateLetter.
		/// </summary>
		public void AddLetter (ILetter letter, int size)
		{
			using (var layout = new LayoutParams (size, size))
			{
				var letterView = letter as Letter;
				layout.LeftMargin = letterView.PositionX;
				layout.TopMargin = letterView.PositionY;

				_wordwheel.AddView (letter as View, layout);
			}
		}

		public ILetter CreateLetter(int position, Action<ILetter> onLetterClicked)
		{
			return new Letter(Context, position, onLetterClicked);
		}

		/// <summary>
		/// With a zero width or height, the callback is kept until the first resize. Otherwise any
		/// pending callback is dropped and this one runs at once, so a stale word never lays out
		/// later.
		/// </summary>
		public void SetNewWord(WordWheelCreator.LayoutUpdatedDelegate addLetters)
		{
			int letterSize = Resources.GetDimensionPixelSize(Resource.Dimension.letter_size);

			if (_wordwheel.Width == 0 || _wordwheel.Height == 0)
			{
				_delayedAction = addLetters;
				return;
			}

			_delayedAction = null;
			addLetters(Width, Height, letterSize);
		}
	}
}
