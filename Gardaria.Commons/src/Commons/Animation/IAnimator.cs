/*
 * Contract for a timed float animator: update listeners receive values while it runs, and end
 * listeners run when it stops.
 */
using System;

namespace Gardaria.Commons.Animation
{
    public interface IAnimator
    {
        void SetDuration(long duration);
        void Start();
        bool IsRunning { get; }
        float CurrentValue { get; set; }
        void Stop();
        void AddUpdateListener(Action<float> onAnimationUpdate);
        void AddEndListener(Action stopBlinkAnimation);
    }
}
