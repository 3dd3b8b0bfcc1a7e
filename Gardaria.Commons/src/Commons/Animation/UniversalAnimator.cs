/*
 * Animates a float from CurrentValue toward an end value over a duration in milliseconds. Start
 * resets the elapsed time and, if idle, calls Tick, which sends each interpolated value to the
 * update listeners. Tick reschedules itself in steps of up to 100 ms until the duration passes or
 * Stop clears IsRunning, then runs the end listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace Gardaria.Commons.Animation
{
    public class UniversalAnimator : IAnimator
    {
        private const int Interval = 100;

        //
        // Fields
        //
        private readonly float _endValue = 0f;
        private long _duration;
        private long _elapsed;
        private DateTime _lastTick;
        private List<Action<float>> _listeners = new List<Action<float>>();
        private List<Action> _endListeners = new List<Action>();
        private bool _cleanListeners = false;

        public UniversalAnimator(float startValue, float endValue)
        {
            CurrentValue = startValue;
            _endValue = endValue;
        }

        public void SetDuration(long duration)
        {
            _duration = duration;
        }

        //
        // Methods
        //
        public void Start()
        {
            // A Start while already running only restarts timing; no second tick chain begins.
            _elapsed = 0;
            _lastTick = DateTime.Now;

            if (!IsRunning)
            {
                IsRunning = true;
                Tick();
            }
        }

        /// <summary>
        /// Tick continuations run on the synchronization context that is current when this field is
        /// initialized; FromCurrentSynchronizationContext throws if the initializing thread has
        /// none.
        /// </summary>
        static readonly TaskScheduler UiContext = TaskScheduler.FromCurrentSynchronizationContext();

        void Tick()
        {

            if (IsRunning)
            {
                _elapsed += (long) (DateTime.Now - _lastTick).TotalMilliseconds;
                _lastTick = DateTime.Now;
                // Tick never writes CurrentValue. With start 0, end 10, duration 1000 and 250 ms
                // elapsed, the fraction is 0.25 and the value is 2.5.
                var fraction = _elapsed / (float) _duration;

                var value = CurrentValue + fraction*(_endValue - CurrentValue);
                // Clamps toward _endValue from whichever side the animation approaches it.
                value = _endValue >= CurrentValue ? Math.Min(value, _endValue) : Math.Max(value, _endValue);

                foreach (var listener in _listeners.ToList())
                {
                    listener.Invoke(value);
                }

                if (_elapsed <= _duration)
                {
                    // Shortens the last step so it ends at the duration: with 950 of 1000 ms
                    // elapsed, the delay is 50 ms.
                    Task.Delay(_elapsed + Interval <= _duration ? Interval : (int) (_duration - _elapsed))
                        .ContinueWith((t, o) => { Tick(); }, null, UiContext);
                    return;
                }
            }

            // Reached when the duration has passed or after Stop; IsRunning is cleared here, so
            // Start can run the animation again.
            IsRunning = false;
            foreach (var endListener in _endListeners.ToList())
            {
                if (endListener != null)
                {
                    endListener.Invoke();
                }
            }
        }

        public bool IsRunning { get; private set; }
        public float CurrentValue { get; set; }

        public void Stop()
        {
            // Only clears the flag; the pending tick then takes the end path, so the end listeners
            // still run.
            IsRunning = false;
        }

        public void AddUpdateListener(Action<float> onAnimationUpdate)
        {
            if (onAnimationUpdate != null)
            {
                _listeners.Add(onAnimationUpdate);
            }
        }

        public void AddEndListener(Action onEndAnimation)
        {
            if (onEndAnimation != null)
            {
                _endListeners.Add(onEndAnimation);
            }
        }
    }

}
