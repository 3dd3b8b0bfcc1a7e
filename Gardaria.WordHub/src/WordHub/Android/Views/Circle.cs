/*
 * Draws a ring arc that shrinks as an animation advances, and shades it from green through yellow
 * to red. OnAnimationUpdate maps an animated fraction from 0 to 1 onto an angle of 0 to 360
 * degrees and invalidates the view. OnDraw picks the colour from that angle and draws the
 * remaining sweep, starting at the top.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views.Animations;

namespace Gardaria.WordHub.Android.Views
{
    public class Circle : global::Android.Views.View
    { 
        float _angle;
        Paint _paint;
        RectF _rect;
        int _strokeWidth;
        float _red;
        float _green;
        /// <summary>
        /// These are angle thresholds in degrees. Below 235 the arc is plain green, from 235 to 315
        /// red is blended in, and from 315 to 360 green fades out.
        /// </summary>
        float _startYellow = 235;
        float _startRed = 315;
        int StrokeWidth = 4;

        public float CurrentValue { get; set; }

        protected Circle(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        public Circle(Context context)
          : base(context)
        {
            Init();
        }


        public Circle(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
            Init();
        }


        public Circle(Context context, IAttributeSet attrs, int defStyleAttr)
          : base(context, attrs, defStyleAttr)
        {
            Init();
        }

        void Init()
        {
            _paint = new Paint();
            _rect = new RectF();
            _strokeWidth = ConvertDpToPixels(StrokeWidth);
        }

        protected override void OnDraw(Canvas canvas)
        {
            _paint.AntiAlias = true;

            if (_angle < _startYellow)
            {
                _paint.SetARGB(171, 0, 176, 0);
            }
            else if (_angle < _startRed)
            {
                // Red rises linearly from 0 at 235° to 255 at 315°. For example, at 275° it is 255
                // - 255 * (40 / 80) = 127.5, drawn as 127.
                _red = 255.0f - 255.0f * ((_startRed - _angle) / (_startRed - _startYellow));
                _paint.SetARGB(171, (int)_red, 176, 0);
            }
            else
            {
                // Green falls linearly from 176 at 315° to 0 at 360°. For example, at 337.5° it is
                // 176 * (22.5 / 45) = 88.
                _green = 176.0f * ((360.0f - _angle) / (360.0f - _startRed));
                _paint.SetARGB(171, 255, (int) _green, 0);
            }

            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeWidth = _strokeWidth;
            // The rectangle is inset by half the stroke width so the stroke is not clipped at the
            // view's edges.
            _rect.Left = _strokeWidth / 2f;
            _rect.Top = _strokeWidth / 2f;
            _rect.Right = Width - (_strokeWidth / 2f);
            _rect.Bottom = Height - (_strokeWidth / 2f);
            // A start of -90 + angle with a sweep of 360 - angle always ends at the top. At angle
            // 0 the ring is full; at 360 nothing is drawn.
            canvas.DrawArc(_rect, (-90 + _angle), (360 - _angle), false, _paint);
            
            base.OnDraw(canvas);
        }

        /// <summary>
        /// animatedValue is expected as a fraction from 0 to 1; 0.25 gives a 90° angle.
        /// </summary>
        public void OnAnimationUpdate(float animatedValue)
        {
            _angle = (360 * animatedValue);
            this.Invalidate();
        }

        private int ConvertDpToPixels(float pointValue)
        {
            return (int)(pointValue * Resources.DisplayMetrics.Density);
        }
    }
}
