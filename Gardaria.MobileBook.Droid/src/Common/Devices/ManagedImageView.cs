/*
 * Extends ImageView so that every image change reports drawables to a helper. All three setters
 * pass the drawable being replaced, and SetImageDrawable also passes the new one. The helper
 * descends through LayerDrawable layers recursively, handing the displayed flag down to each
 * nested drawable.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Gardaria.Common.Devices
{
    public class ManagedImageView : ImageView
    {
        /// <summary>
        /// The handle constructor is the one the Xamarin runtime uses when it wraps a Java-side
        /// instance of this view.
        /// </summary>
        protected ManagedImageView(System.IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {

        }

        public ManagedImageView(Context context) :
            base(context)
        {
        }

        public ManagedImageView(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
        }

        public ManagedImageView(Context context, IAttributeSet attrs, int defStyle) :
            base(context, attrs, defStyle)
        {
        }

        public override void SetImageDrawable(Drawable drawable)
        {
            // Read before calling base, because once base has run, Drawable already returns the
            // new image.
            var oldDrawable = Drawable;
            base.SetImageDrawable(drawable);
            UpdateDrawableDisplayedState(oldDrawable, false);
            UpdateDrawableDisplayedState(drawable, true);
        }

        public override void SetImageResource(int resId)
        {
            var oldDrawable = Drawable;
            base.SetImageResource(resId);
            UpdateDrawableDisplayedState(oldDrawable, false);
        }

        public override void SetImageURI(Uri uri)
        {
            var oldDrawable = Drawable;
            base.SetImageURI(uri);
            UpdateDrawableDisplayedState(oldDrawable, false);
        }

        private void UpdateDrawableDisplayedState(Drawable drawable, bool isDisplayed)
        {
            // Null and any non-layer drawable fail this check and get no recursion; a layer that
            // is itself a LayerDrawable is walked in turn.
            if (drawable is LayerDrawable)
            {
                var layerDrawable = (LayerDrawable)drawable;
                for (int i = 0; i < layerDrawable.NumberOfLayers; i++)
                {
                    UpdateDrawableDisplayedState(layerDrawable.GetDrawable(i), isDisplayed);
                }
            }
        }
    }
}
