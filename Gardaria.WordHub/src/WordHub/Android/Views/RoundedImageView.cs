/*
 * Draws an image view with rounded corners. The base image is rendered into an offscreen bitmap,
 * and that bitmap is painted as a shader-filled rounded rectangle onto the real canvas. The
 * offscreen canvas and the paint are cached and dropped together whenever the image or the size
 * changes. OnDraw then rebuilds them. The corner radius comes from an XML attribute, and -1 means
 * it is derived from the view size.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Gardaria.Common.Devices;
using Gardaria.Games.WordHub.Droid;

namespace Gardaria.WordHub.Android.Views
{
    public class RoundedImageView : ManagedImageView
    {
        RectF _bounds;
        Paint _paint;
        int _radius;
        Canvas _viewCanvas;
        

        protected RoundedImageView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public RoundedImageView(Context context)
            : base(context)
        {
        }

        public RoundedImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            TypedArray attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.RoundedImageView);
            // If the attribute is absent, the default of -1 selects the size-based radius in
            // OnSizeChanged.
            Radius = attributes.GetInteger(Resource.Styleable.RoundedImageView_radius, -1);
        }

        public RoundedImageView(Context context, IAttributeSet attrs,
                                     int defStyle)
            : base(context, attrs, defStyle)
        {
            TypedArray attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.RoundedImageView);
            Radius = attributes.GetInteger(Resource.Styleable.RoundedImageView_radius, -1);
        }

        public override void SetImageBitmap(Bitmap bm)
        {
            ResetBitmap();
            Invalidate();
            base.SetImageBitmap(bm);
        }

        public override void SetImageDrawable(Drawable drawable)
        {
            base.SetImageDrawable(drawable);
            ResetBitmap();
            Invalidate();
        }

        public override void SetImageResource(int resId)
        {
            base.SetImageResource(resId);
            ResetBitmap();
            Invalidate();
        }

        /// <summary>
        /// The canvas and the paint are dropped together because the paint's shader reads the
        /// bitmap the canvas draws into. The next OnDraw recreates both at the current bounds.
        /// </summary>
        void ResetBitmap()
        {
            if (_viewCanvas != null)
            {
                _viewCanvas.Dispose();
                _viewCanvas = null;
            }

            if (_paint != null)
            {
                _paint.Dispose();
                _paint = null;
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {

            base.OnSizeChanged(w, h, oldw, oldh);
            // The bounds and cached bitmap are rebuilt only when the size really changes.
            if (w != oldw || h != oldh)
            {
                _bounds = new RectF(0f, 0f, w, h);
                ResetBitmap();
            }

            if (Radius == -1)
            {
                // With -1 the radius is half the sum of the sides: a 100×60 view gives 80.
                _radius = (w + h) / 2;
            }
            else
            {
                _radius = Radius;
            }
            
        }

        /// <summary>
        /// This is read only in OnSizeChanged, so setting it after layout takes effect at the next
        /// size change.
        /// </summary>
        public int Radius
        {
            get;
            set;
        }

        protected override void OnDraw(Canvas canvas)
        {

            // This relies on _bounds already being set by OnSizeChanged, because the offscreen
            // bitmap takes its size from it.
            if (_paint == null || _viewCanvas == null)
            {
                using (var offscreenBitmap = Bitmap.CreateBitmap((int)_bounds.Width(), (int)_bounds.Height(), Bitmap.Config.Argb8888))
                {
                    if (_viewCanvas == null)
                    {
                        _viewCanvas = new Canvas();
                        _viewCanvas.SetBitmap(offscreenBitmap);
                    }

                    if (_paint == null)
                    {
                        // Clamp mode repeats the edge pixels if the rectangle reaches beyond the
                        // bitmap.
                        using (var shader = new BitmapShader(offscreenBitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp))
                        {
                            _paint = new Paint();
                            _paint.AntiAlias = true;
                            _paint.SetShader(shader);
                        }
                    }
                }
                
            }

            // The base image is drawn into the offscreen canvas rather than onto the screen. The
            // rounded rectangle then fills with that bitmap through the shader, which clips the
            // image to rounded corners.
            base.OnDraw(_viewCanvas);
            canvas.DrawRoundRect(_bounds, _radius, _radius, _paint);
        }
    }
}
