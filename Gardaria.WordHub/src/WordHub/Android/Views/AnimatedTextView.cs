using System;
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Gardaria.WordHub.Android.Views
{
    /// <summary>
    /// Number text that counts from the shown value up (or down) to a new Value, after an optional
    /// delay (so the score changes when the flying bubble arrives).
    /// </summary>
    public class AnimatedTextView : TextView
    {
        private int _current;
        private int _value;
        private int _delay;
        private ValueAnimator _animator;

        protected AnimatedTextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public AnimatedTextView(Context context) : base(context)
        {
        }

        public AnimatedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Shows the value at once, without counting.
        /// </summary>
        public void SetCurrentValue(int value)
        {
            _animator?.Cancel();
            _current = _value = value;
            Text = value.ToString();
        }

        public void SetDelay(int delay)
        {
            _delay = Math.Max(0, delay);
        }

        public int Value
        {
            get { return _value; }
            set
            {
                if (_value == value) return;
                _value = value;
                _animator?.Cancel();
                _animator = ValueAnimator.OfInt(_current, value);
                _animator.StartDelay = _delay;
                _animator.SetDuration(Math.Min(1000, 100 * Math.Abs(value - _current)));
                _animator.Update += (s, e) =>
                {
                    _current = (int)e.Animation.AnimatedValue;
                    Text = _current.ToString();
                };
                _animator.Start();
            }
        }
    }
}
