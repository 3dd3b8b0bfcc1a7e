/*
 * Shows one character as a letter tile in a word game and reports taps to a callback supplied by
 * its owner. The tile's position picks its colours from three parallel nine-entry tables. Select
 * and Unselect swap between the plain and the selected look, and the Selected property routes to
 * them. Shake plays a shake animation on the UI thread, which is released when the view leaves the
 * window.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Gardaria.CommonShared;
using Gardaria.Games.WordHub.Droid;
using Gardaria.WordHub.Interfaces;
using Java.Lang;

namespace Gardaria.WordHub.Android.Views
{
    public class Letter : Button, ILetter
    {
        bool _selected;
        readonly int _position;
        readonly Action<ILetter> _onLetterClicked;
        char _c;
        Animation _animation;

        /// <summary>
        /// Returns the View's own layout coordinates, which are separate from PositionX/PositionY
        /// set through SetXY.
        /// </summary>
        int ILetter.Top { get { return base.Top; } }
        int ILetter.Left { get { return base.Left; } }
        public int PositionX { get; private set; }
        public int PositionY { get; private set; }

        public char Char
        {
            get { return _c; }
            // Stores the character as given but displays it upper-cased, so setting 'a' shows "A"
            // while Char still returns 'a'.
            set { _c = value; Text = value.ToString().ToUpper(); }
        }

        public int Position { get { return _position; } }

        protected Letter(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Letter(Context context, int position, Action<ILetter> onLetterClicked)
            : base(context)
        {
            // The position must be set before Init, because Unselect uses it to pick this tile's
            // drawable.
            _position = position;
            _onLetterClicked = onLetterClicked;
            Init(position);
        }

        void Init(int letterNumber)
        {
            SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
            Gravity = GravityFlags.Center;
            Click += Letter_Click;
            
            // Every new tile starts unselected, which also gives it a background so IntrinsicWidth
            // and IntrinsicHeight have a drawable to read.
            Unselect();
        }

        public void SetColor(Color color)
        {

        }

        public void Shake() {
            // Can be called from any thread; the animation resource is loaded on the first shake
            // and reused after that.
            DeviceHelper.RunOnUiThread(() => {
                if (_animation == null)
                {
                    _animation = AnimationUtils.LoadAnimation(Context, Resource.Animation.shake);
                }
                StartAnimation(_animation);
            });
        }

        /// <summary>
        /// Indexed by position modulo 9, in parallel with the two tables below, so position 10
        /// gives index 1 (cyan). A negative position would give a negative index.
        /// </summary>
        static int[] _letterColors = new int[] { 
            Resource.Drawable.letter_yellow, 
            Resource.Drawable.letter_cyan, 
            Resource.Drawable.letter_pink, 
            Resource.Drawable.letter_red, 
            Resource.Drawable.letter_blue, 
            Resource.Drawable.letter_white, 
            Resource.Drawable.letter_green, 
            Resource.Drawable.letter_purple, 
            Resource.Drawable.letter_orange };
        
        static int[] _letterSelectedColors = new int[] { 
            Resource.Drawable.letter_yellow_selected, 
            Resource.Drawable.letter_cyan_selected, 
            Resource.Drawable.letter_pink_selected, 
            Resource.Drawable.letter_red_selected, 
            Resource.Drawable.letter_blue_selected, 
            Resource.Drawable.letter_white_selected, 
            Resource.Drawable.letter_green_selected, 
            Resource.Drawable.letter_purple_selected, 
            Resource.Drawable.letter_orange_selected };

        static int[] _colors = new int[] { 
            Resource.Color.letter_text_1, 
            Resource.Color.letter_text_2, 
            Resource.Color.letter_text_3,
            Resource.Color.letter_text_4, 
            Resource.Color.letter_text_5, 
            Resource.Color.letter_text_6, 
            Resource.Color.letter_text_7, 
            Resource.Color.letter_text_8, 
            Resource.Color.letter_text_9 };

        public void Select()
        {
            SetBackgroundResource(_letterSelectedColors[_position % _letterSelectedColors.Length]);
            var letterSize = Resources.GetDimensionPixelSize(Resource.Dimension.letter_size);
            // Text size is half the letter_size dimension in pixels, using integer division, so 97
            // px gives 48 px.
            SetTextSize(ComplexUnitType.Px, letterSize / 2);
            // The selected look uses the per-position text colour, while Unselect uses one shared
            // text colour for every tile.
            SetTextColor(Context.Resources.GetColor(_colors[_position % _colors.Length]));
            _selected = true;
        }

        public void Unselect()
        {
            SetBackgroundResource(_letterColors[_position % _letterColors.Length]);
            var letterSize = Resources.GetDimensionPixelSize(Resource.Dimension.letter_size);
            SetTextSize(ComplexUnitType.Px, letterSize / 2);
            SetTextColor(Context.Resources.GetColor(Resource.Color.letter_text_selected));
            _selected = false;
        }

        public int IntrinsicWidth { get { return Background.IntrinsicWidth; } }
        public int IntrinsicHeight { get { return Background.IntrinsicHeight; } }

        public override bool Selected
        {
            get { return _selected; }
            // The setter does not go through base.Selected, so the getter reports only the state
            // that Select and Unselect record.
            set { if (value) Select(); else Unselect(); }
        }

        /// <summary>
        /// The arguments come top first, so PositionX takes left and PositionY takes top.
        /// </summary>
        public void SetXY(int top, int left)
        {
            PositionX = left;
            PositionY = top;
        }

        void Letter_Click(object sender, EventArgs e)
        {
            if(_onLetterClicked != null) _onLetterClicked(this);
        }

        protected override void OnDetachedFromWindow() {
            base.OnDetachedFromWindow();
            // Clearing the field makes the next Shake after reattaching load a fresh animation.
            _animation?.Cancel();
            _animation?.Dispose();
            _animation = null;
        }
    }
}
