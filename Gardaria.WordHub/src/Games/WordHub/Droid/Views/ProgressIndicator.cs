/*
 * Custom view that draws a light grey full ring, a green arc for the progress, and the rounded
 * percentage in the middle. Setting Progress clamps the value, updates the content description and
 * asks for a redraw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// Ring showing a level's progress (a fraction from 0 to 1), with the percentage in its middle.
    /// </summary>
    public class ProgressIndicator : View
    {
        private readonly Paint _paint = new Paint { AntiAlias = true };
        private float _progress;

        protected ProgressIndicator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ProgressIndicator(Context context) : base(context)
        {
        }

        public float Progress
        {
            get { return _progress; }
            set
            {
                // Values outside 0 to 1 are clamped: 1.3 becomes 1 and -0.2 becomes 0.
                _progress = Math.Max(0f, Math.Min(1f, value));
                ContentDescription = Percent + "%";
                Invalidate();
            }
        }

        /// <summary>
        /// Rounds to a whole percent: 0.456 gives 45.6, which becomes 46.
        /// </summary>
        private int Percent => (int)Math.Round(_progress * 100);

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // The stroke is 4 dp, converted to pixels by the screen density.
            var stroke = 4 * Resources.DisplayMetrics.Density;
            // The arc rectangle is inset by the stroke width, so the ring is not clipped at the
            // view's edges.
            var rect = new RectF(stroke, stroke, Width - stroke, Height - stroke);
            _paint.SetStyle(Paint.Style.Stroke);
            _paint.StrokeWidth = stroke;
            _paint.Color = Color.LightGray;
            canvas.DrawArc(rect, 0, 360, false, _paint);
            _paint.Color = Color.ParseColor("#FF2ECC71");
            // Canvas angle 0 points right, so starting at -90 begins at the top, and the sweep
            // runs clockwise: a progress of 0.25 draws 90 degrees.
            canvas.DrawArc(rect, -90, 360f * _progress, false, _paint);
            _paint.SetStyle(Paint.Style.Fill);
            _paint.TextAlign = Paint.Align.Center;
            _paint.TextSize = Height / 3f;
            _paint.Color = Color.DarkGray;
            // The baseline sits a little below the centre: with a Height of 120 the text size is
            // 40 and y is 160 / 2.4 ≈ 66.7, so the digits appear vertically centred.
            canvas.DrawText(Percent + "%", Width / 2f, (Height + _paint.TextSize) / 2.4f, _paint);
        }
    }
}
