/*
 * DialogFragment subclass whose OnCreateView defers entirely to the support-library base class.
 * The class adds no view or behaviour of its own.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

namespace Gardaria.WordHub.Android.Fragments
{
    /// <summary>
    /// Wordhub dialog.
    /// </summary>
    public class WordhubDialog : DialogFragment
    {
        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }
}
