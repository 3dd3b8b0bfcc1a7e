/*
 * Creates an animator from startValue to endValue, choosing the Android-backed implementation when
 * GardariaAndroidEnvironment.AnimatorScale is positive and the platform-independent one when it is
 * zero or negative.
 */
using System.Xml.Serialization;
using Gardaria.Connect;
using Gardaria.Games.Shared;

namespace Gardaria.Games.CommonShared
{ 
    public static class Animator
    {
        public static Gardaria.Commons.Animation.IAnimator Create(float startValue, float endValue)
        {
            if (GardariaAndroidEnvironment.AnimatorScale > 0)
            {
                return new Gardaria.Games.Shared.AndroidAnimator((startValue), (endValue));
            }

            return new Gardaria.Commons.Animation.UniversalAnimator((startValue), (endValue));
        }
    }
}
