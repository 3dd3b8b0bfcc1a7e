using System;
using Android.Animation;
using Android.Views;
using Android.Views.Animations;

namespace Gardaria.Games.WordHub.Droid.Animations
{
    /// <summary>
    /// Panel slides (SlideDown reveals, SlideUp hides) and the fluent path animation of the score
    /// bubbles.
    /// </summary>
    public static class AnimationHelper
    {
        /// <summary>
        /// How long a score bubble takes to reach the score (ms); the score counts up meanwhile.
        /// </summary>
        public const int BubbleToScoreAnimationDuration = 2000;

        private const int SlideDuration = 250;

        public static void SlideDown(View view)
        {
            if (view == null) return;
            view.Visibility = ViewStates.Visible;
            view.StartAnimation(new ScaleAnimation(1f, 1f, 0f, 1f) { Duration = SlideDuration });
        }

        public static void SlideUp(View view)
        {
            if (view == null) return;
            var animation = new ScaleAnimation(1f, 1f, 1f, 0f) { Duration = SlideDuration };
            animation.AnimationEnd += (s, e) => view.Visibility = ViewStates.Gone;
            view.StartAnimation(animation);
        }

        public static ViewAnimation AnimateView(View view)
        {
            return new ViewAnimation(view);
        }
    }

    /// <summary>
    /// Moves a view from one point to another; with Radius the path bows out so it stays at least
    /// that far from the given centre (e.g. around the word wheel).
    /// </summary>
    public class ViewAnimation
    {
        private readonly View _view;
        private float _fromX, _fromY, _toX, _toY, _anchor, _scale = 1f, _hideFrom = 1f;
        private float _centerX, _centerY, _radius;
        private long _duration = 300;
        private bool _disposeOnEnd;

        public ViewAnimation(View view)
        {
            _view = view;
        }

        public ViewAnimation From(float x, float y) { _fromX = x; _fromY = y; return this; }
        public ViewAnimation To(float x, float y) { _toX = x; _toY = y; return this; }
        /// <summary>Offset of the view's centre from its top-left corner.</summary>
        public ViewAnimation Anchor(float anchor) { _anchor = anchor; return this; }
        public ViewAnimation Radius(float centerX, float centerY, float radius) { _centerX = centerX; _centerY = centerY; _radius = radius; return this; }
        /// <summary>Scale reached at the end of the path.</summary>
        public ViewAnimation Scale(float scale) { _scale = scale; return this; }
        public ViewAnimation Duration(long ms) { _duration = ms; return this; }
        /// <summary>Fades the view out over the last given fraction of the path.</summary>
        public ViewAnimation HideAtTheEnd(float fraction) { _hideFrom = 1f - fraction; return this; }
        public ViewAnimation DisposeViewOnEnd() { _disposeOnEnd = true; return this; }

        public void Start()
        {
            var animator = ValueAnimator.OfFloat(0f, 1f);
            animator.SetDuration(_duration);
            animator.Update += (s, e) => Apply((float)e.Animation.AnimatedValue);
            animator.AnimationEnd += (s, e) => End();
            _view.Visibility = ViewStates.Visible;
            Apply(0f);
            animator.Start();
        }

        private void Apply(float t)
        {
            var x = _fromX + (_toX - _fromX) * t;
            var y = _fromY + (_toY - _fromY) * t;
            if (_radius > 0)
            {
                // Pushes the point out of the circle so the bubble travels round the wheel.
                var dx = x + _anchor - _centerX;
                var dy = y + _anchor - _centerY;
                var distance = (float)Math.Sqrt(dx * dx + dy * dy);
                if (distance > 0 && distance < _radius)
                {
                    x += dx / distance * (_radius - distance);
                    y += dy / distance * (_radius - distance);
                }
            }
            _view.SetX(x);
            _view.SetY(y);
            _view.ScaleX = _view.ScaleY = 1f + (_scale - 1f) * t;
            _view.Alpha = t <= _hideFrom ? 1f : Math.Max(0f, (1f - t) / (1f - _hideFrom));
        }

        private void End()
        {
            _view.Visibility = ViewStates.Gone;
            if (_disposeOnEnd)
            {
                (_view.Parent as ViewGroup)?.RemoveView(_view);
                _view.Dispose();
            }
        }
    }
}
