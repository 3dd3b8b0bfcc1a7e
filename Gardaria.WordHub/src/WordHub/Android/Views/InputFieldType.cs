/*
 * Lists four input field kinds: two for word results and two for input colours.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;

namespace Gardaria.WordHub.Android.Views
{
    public enum InputFieldType {
        FoundWord, NonfoundWord, InputRed, InputGreen
    }
}
