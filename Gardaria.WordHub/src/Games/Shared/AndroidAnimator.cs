/*
 * Animates a float from a start value to a fixed end value with a native ValueAnimator, forwarding
 * each frame's value to update listeners and completion to end listeners. Start builds the native
 * animator lazily on its first call, taking the start point from CurrentValue and the stored
 * duration scaled by the system animator setting. Stop detaches and disposes it, so the next Start
 * builds a new one from the current CurrentValue. Listeners are kept across Stop and Start.
 */
using Android.Animation;
using Android.Views.Animations;
using Gardaria.Commons.Animation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardaria.Games.Shared
{
    /// <summary>
    /// Android-specific implementation of the <see cref="IAnimator"/> class using the native <see cref="Animator"/>.
    /// </summary>
    public class AndroidAnimator : IAnimator, IDisposable
    {

        private readonly float _endValue;
        private ValueAnimator _animator;
        /// <summary>
        /// Stored so it can be applied when Start builds the animator.
        /// </summary>
        private long _duration;
        /// <summary>
        /// Never cleared by Stop, so listeners keep receiving values after a restart.
        /// </summary>
        private List<Action<float>> _listeners = new List<Action<float>>();
		private List<Action> _endListeners = new List<Action>();
		private bool _cleanListeners;

		public AndroidAnimator(float startValue, float endValue)
        {
            CurrentValue = startValue;
            this._endValue = endValue;
        }

        public void SetDuration(long duration)
        {
            this._duration = duration;
            // An existing animator gets the value unscaled; scaling happens only in Start when the
            // animator is first created.
            _animator?.SetDuration(duration);
        }

        public void Start()
        {
            // Built once; later calls restart the same animator until Stop discards it.
            if (_animator == null)
            {
                _animator = ValueAnimator.OfFloat(CurrentValue, _endValue);
				
                _animator.SetInterpolator(new LinearInterpolator());
                _animator.Update += animator_Update;
				_animator.AnimationEnd += Animator_AnimationEnd;
                var scale = GardariaAndroidEnvironment.AnimatorScale;
                // Example: a duration of 300 with scale 0.5 gives 600, with scale 2 gives 150;
                // scale 0 (animations off) leaves 300.
                var scaledDuration = scale > 0 ? _duration / scale : _duration;
                _animator.SetDuration((long)scaledDuration);
			}
			_animator.Start();
		}

		private void Animator_AnimationEnd(object sender, EventArgs e)
		{
            // ToList iterates a copy, so a listener may add listeners without breaking the loop.
            foreach (var listener in _endListeners.ToList())
            {
                listener?.Invoke();
            }
		}

		void animator_Update(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
        {
            // AnimatedValue is a Java object wrapper, disposed after its float is read.
            using (var animatedValue = e.Animation.AnimatedValue)
            {
                var floatAnimatedValue = (float)animatedValue;
                foreach (var listener in _listeners.ToList())
                {
                    listener?.Invoke(floatAnimatedValue);
                }
            }            
        }
        public bool IsRunning => _animator != null && _animator.IsRunning;

        public float CurrentValue { get; set; }

        public void Stop()
        {
            if (_animator != null)
            {
                // Handlers are removed before End so ending the animation here does not fire the
                // end listeners.
                _animator.Update -= animator_Update;
                _animator.AnimationEnd -= Animator_AnimationEnd;
				_animator.RemoveAllUpdateListeners();				
				_animator.End();
				_animator.Dispose();
				// Cleared so the next Start creates a new animator.
				_animator = null;
			}
        }

        public void AddUpdateListener(Action<float> onAnimationUpdate)
        {
            _listeners.Add(onAnimationUpdate);
        }

		public void AddEndListener(Action onEndAnimation)
		{
            // Null actions are dropped here; update listeners may be null and are skipped at
            // invocation.
            if (onEndAnimation != null)
            {
			    _endListeners.Add(onEndAnimation);
            }
		}

		public void Dispose()
        {
            Stop();
        }
    }
}
