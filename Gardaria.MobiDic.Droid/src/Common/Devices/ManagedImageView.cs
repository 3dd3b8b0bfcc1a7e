/*
 * Extends ImageView so that each time the image is replaced through any of the three setters, the
 * previous drawable is captured before the base call and passed to UpdateDrawableDisplayedState as
 * no longer displayed. Only SetImageDrawable also reports the incoming drawable as displayed.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Widget;
using Android.Runtime;
using Android.Graphics.Drawables;

using Java.Lang;
using Android.Net;

namespace Gardaria.Common.Devices
{
    public class ManagedImageView: ImageView
    {
        /// <summary>
        /// The handle constructor lets the Xamarin runtime wrap a Java instance that already
        /// exists.
        /// </summary>
        protected ManagedImageView (IntPtr javaReference, JniHandleOwnership transfer): base (javaReference, transfer)
        {
        }

        public ManagedImageView(Context context)
            : base(context)
        {
        }

        public ManagedImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ManagedImageView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
        }

        public override void SetImageDrawable(Drawable drawable)
        {
            // Read before the base call, because afterwards Drawable already returns the new
            // image.
            Drawable old = this.Drawable;
            base.SetImageDrawable(drawable);
            UpdateDrawableDisplayedState(old, false);
            UpdateDrawableDisplayedState(drawable, true);
        }

        public override void SetImageResource(int resId)
        {
            Drawable old = Drawable;
            base.SetImageResource(resId);
            UpdateDrawableDisplayedState(old, false);
        }

        public override void SetImageURI(Android.Net.Uri uri)
        {
            Drawable old = Drawable;
            base.SetImageURI(uri);
            UpdateDrawableDisplayedState(old, false);
        }

        /// <summary>
        /// Recurses into every layer of a LayerDrawable, so nested layer drawables are walked to
        /// any depth. For any other drawable, or for null, nothing happens.
        /// </summary>
        void UpdateDrawableDisplayedState(Drawable drawable, bool isDisplayed)
        {
            if (drawable is LayerDrawable)
            {
                var layerDrawable = ((LayerDrawable)drawable);
                for (var i = 0; i < layerDrawable.NumberOfLayers; i++)
                {
                    UpdateDrawableDisplayedState(layerDrawable.GetDrawable(i), isDisplayed);
                }
            }
        }
    }
}
