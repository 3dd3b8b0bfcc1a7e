/*
 * Adds an ImageView extension that uses an image resolved locally by GardariaResources when one
 * exists, and otherwise lets UrlImageViewHelper load the URL, with defaultDrawable as the
 * placeholder and a one-week cache timeout. A null view is ignored, and any exception is
 * swallowed.
 */
using Android.Graphics.Drawables;
using Android.Widget;
using Gardaria.WordHub.Common;
using Koush;

namespace Gardaria.WordHub.Android
{
    public static class Utilities
    {
        public static void SetImageBitmap(this ImageView imageView, string url, Drawable defaultDrawable = null)
        {
            try
            {
                if (imageView == null) return;
                var drawable = GardariaResources.Current.GetImageSource(url);
                if (drawable != null)
                {
                    // A locally found drawable becomes the placeholder, and the URL is cleared, so
                    // the helper shows that drawable without fetching anything.
                    defaultDrawable = drawable;
                    url = null;
                }
                UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultDrawable, 7*24*60*60*1000L); //timeout 1 week
            }
            catch { }
        }
    }
}
