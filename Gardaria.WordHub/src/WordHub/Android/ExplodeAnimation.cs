/*
 * Declares an empty internal class whose only member is a parameterless constructor.
 */
using Android.Animation;
using Android.Views;

using Android.App;
using Android.Widget;
using Java.Interop;
using Android.Opengl;

namespace Gardaria.WordHub.Android
{
    class ExplodeAnimation
    {
        public ExplodeAnimation ()
		{
		}
	}
}
