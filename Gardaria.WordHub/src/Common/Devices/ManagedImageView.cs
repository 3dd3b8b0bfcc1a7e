/*
 * ImageView subclass that hooks every way of replacing its image. Each of the three setters reads
 * the outgoing drawable before the base call and passes it, with isDisplayed false, to a walk that
 * recurses through LayerDrawable layers. SetImageDrawable also passes the incoming drawable with
 * isDisplayed true.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System;

namespace Gardaria.Common.Devices {
    public class ManagedImageView : ImageView {
        /// <summary>
        /// The Xamarin runtime uses this constructor when wrapping an existing Java view.
        /// </summary>
        protected ManagedImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {
        }

        public ManagedImageView(Context context) : base(context) {
        }

        public ManagedImageView(Context context, IAttributeSet attrs) : base(context, attrs) {
        }

        public ManagedImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
        }

        public override void SetImageDrawable(Drawable drawable) {
            // This is captured before the base call because afterwards the Drawable property
            // returns the new drawable.
            var oldDrawable = Drawable;
            base.SetImageDrawable(drawable);
            UpdateDrawableDisplayedState(oldDrawable, false);
            UpdateDrawableDisplayedState(drawable, true);
        }

        public override void SetImageResource(int resId) {
            var oldDrawable = Drawable;
            // Only the old drawable is passed here, since the base loads the new one from the
            // resource id.
            base.SetImageResource(resId);
            UpdateDrawableDisplayedState(oldDrawable, false);
        }

        public override void SetImageURI(Android.Net.Uri uri) {
            var oldDrawable = Drawable;
            base.SetImageURI(uri);
            UpdateDrawableDisplayedState(oldDrawable, false);
        }
        
        /// <summary>
        /// Descends depth-first through nested LayerDrawables. A null drawable, or any type other
        /// than LayerDrawable, ends that branch.
        /// </summary>
        private void UpdateDrawableDisplayedState(Drawable drawable, bool isDisplayed) {
            if(drawable is LayerDrawable) {
                LayerDrawable ld = (LayerDrawable)drawable;
                for(int n = 0; n < ld.NumberOfLayers; n++) {
                    UpdateDrawableDisplayedState(ld.GetDrawable(n), isDisplayed);
                }
            }
        }
    }
}
