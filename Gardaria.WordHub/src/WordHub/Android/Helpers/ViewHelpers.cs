/*
 * Extension helpers that style Android views from the app's button view models. They set fonts
 * from asset files, replace a framework default typeface through JNI, and build rounded, bordered
 * background drawables. Button styling runs in three steps: a view model supplies a style and an
 * optional flag image, a style object supplies colours, and CreateDrawable wrapped in a one-state
 * list drawable becomes the background.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Helpers
{
    public static class ViewHelpers
    {
        /// <summary>
        /// The resource id names a string resource whose value is the font's asset path, not the
        /// font itself.
        /// </summary>
        public static void SetAssetTypeface (this TextView textview, int resourceFontName)
        {
            var fontAsset = textview.Context.ApplicationContext.GetString (resourceFontName);
            var fontTypeface = Typeface.CreateFromAsset (textview.Context.Assets, fontAsset);
            textview.SetTypeface (fontTypeface, TypefaceStyle.Normal);
        }

        /// <summary>
        /// Writes the custom typeface into a static field of the Java Typeface class, found by the
        /// upper-cased name, e.g. "monospace" becomes MONOSPACE, with the Typeface field signature.
        /// The class handle is cached in _typeface. Any failure, such as an unknown field name or
        /// missing asset, is swallowed and leaves the default in place.
        /// </summary>
        public static void OverrideFont (Context context, string defaultFontNameToOverride, string customFontFileNameInAssets)
        {
            try {
                Typeface customFontTypeface = Typeface.CreateFromAsset (context.Assets, customFontFileNameInAssets);

                if (_typeface == System.IntPtr.Zero)
                {
                    _typeface = JNIEnv.FindClass (typeof (Typeface));
                }

                IntPtr fieldIntPtr = JNIEnv.GetStaticFieldID (_typeface, defaultFontNameToOverride.ToUpper (), "Landroid/graphics/Typeface;");

                JNIEnv.SetStaticField (_typeface, fieldIntPtr, customFontTypeface.Handle);
            } catch (System.Exception) {
            }
        }

	    public static void Configure (this Button button, ActionButtonViewModel buttonViewModel)
	    {
			button.Text = buttonViewModel.Title;
		    button.Visibility = buttonViewModel.IsVisible ? ViewStates.Visible : ViewStates.Gone;
		    button.Enabled = buttonViewModel.IsEnabled;
		    SetButtonStyle(button, buttonViewModel);
	    }

	    public static void SetButtonStyle (this View button, ActionButtonViewModel.ActionButtonType buttonType)
	    {
            SetButtonStyle (button, ActionButtonViewModel.ButtonStyleInfo.CreateButtonStyleInfo (buttonType));
	    }

        /// <summary>
        /// Passes the screen density truncated to an int as the border width: a density of 2.75
        /// gives 2, and 0.75 gives 0, which makes CreateDrawable draw no border. The corner radius
        /// comes from the button_size dimension.
        /// </summary>
        public static void SetButtonStyle (this View view, ActionButtonViewModel.ButtonStyleInfo styleInfo)
        {
            if (view == null)
                return;
			var radius = view.Resources.GetDimension (Resource.Dimension.button_size);

            (view as TextView)?.SetTextColor (styleInfo.Foreground);
            ((view as WordhubButton))?.SetForeground (styleInfo.Foreground);
            (view as WordhubButton)?.SetDescriptionForeground (styleInfo.Foreground);

            // The using blocks dispose only the C# wrappers once the background is assigned; the
            // view holds the drawable on the Java side.
            using (var drawable = CreateDrawable(view.Resources, styleInfo.Background, styleInfo.Border, (int)view.Resources.DisplayMetrics.Density, radius))
            {
                using (var buttonDrawable = new ButtonDrawable(drawable)) 
				{
					SetBackground(view, buttonDrawable);
	            }
            }
        }

	    /// <summary>
	    /// Corners are rounded only for a positive radius, and a border is drawn only when both its
	    /// colour differs from the default and its width is positive.
	    /// </summary>
	    public static Drawable CreateDrawable (Resources resources, Color background, Color stroke = default (Color), int strokeWidth = 0, float radius = 0)
	    {
		    var drawable = new GradientDrawable ();
			if (radius > 0) 
			{
				drawable.SetCornerRadius (radius);
			}
		    if (stroke != default (Color) && strokeWidth > 0) 
			{
				drawable.SetStroke (strokeWidth, stroke);
		    }

		    drawable.SetColor (background.ToArgb ());
            return drawable;
	    }

		public static void SetButtonStyle (this Button button, ActionButtonViewModel viewModel, bool setPadding = true)
	    {
            if (button == null) return;
            ActionButtonViewModel.ButtonStyleInfo styleInfo;
			if (viewModel != null) 
            {
                styleInfo = viewModel.Style;
				// An empty or whitespace flag clears the left image and padding, so a reused
				// button drops a flag from earlier use.
				if (string.IsNullOrWhiteSpace (viewModel.Flag)) 
                {
					button.SetPadding (0, 0, 0, 0);
					button.SetCompoundDrawablesRelativeWithIntrinsicBounds (null, null, null, null);
				} 
                else 
                {
					var drawable = Common.GardariaResources.Current.GetImageSource (viewModel.Flag);
					if (setPadding) 
                    {
                        // Pulls the text back over the flag image: for an image 40 pixels wide,
                        // drawable padding is -52 and left padding 12.
                        button.CompoundDrawablePadding = (int)(-drawable.IntrinsicWidth * 1.3f);
                        button.SetPadding ((int)(drawable.IntrinsicWidth * 0.3f), 0, 0, 0);
					}
					button.SetCompoundDrawablesRelativeWithIntrinsicBounds (drawable, null, null, null);
				}
			} 
            else 
            {
                // A null view model still clears the image and padding, and applies the default
                // style.
                styleInfo = ActionButtonViewModel.ButtonStyleInfo.Default;
				button.SetPadding (0, 0, 0, 0);
				button.SetCompoundDrawablesRelativeWithIntrinsicBounds (null, null, null, null);
            }
			SetButtonStyle (button, styleInfo);
	    }

		public static void SetBackground (this View view, Drawable drawable)
		{
			// Uses the Background property above API 16 (JellyBean) and the older call on
			// JellyBean and earlier.
			if (Build.VERSION.SdkInt > BuildVersionCodes.JellyBean)
			{
				view.Background = drawable;
			} 
			else 
			{
				view.SetBackgroundDrawable (drawable);
			}

		}
        private static IntPtr _typeface = IntPtr.Zero;

		/// <summary>
		/// Registers the drawable under an empty state set, which matches every state, so the
		/// button looks the same pressed or not.
		/// </summary>
		private class ButtonDrawable : StateListDrawable
		{
			public ButtonDrawable (Drawable drawable)
			{
				AddState (new int[0], drawable);
			}

			protected ButtonDrawable (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}
		}
        

    }
}
