using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// A round, coloured bubble with a short centred text (the "+score" that flies to the score).
    /// </summary>
    public class BubbleView : TextView
    {
        protected BubbleView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public BubbleView(Context context, Color color, string text) : base(context)
        {
            var background = new GradientDrawable();
            background.SetShape(ShapeType.Oval);
            background.SetColor(color.ToArgb());
            Background = background;
            Gravity = GravityFlags.Center;
            SetTextColor(Color.White);
            Text = text;
        }
    }
}
