// Stand-in for UrlImageViewHelper (Koush), which loads an image from a URL into an ImageView: the device has no
// network images, so the view shows the placeholder drawable and nothing is downloaded.
using Android.Graphics.Drawables;
using Android.Widget;

namespace Koush
{
    public static class UrlImageViewHelper
    {
        public static void SetUrlDrawable(ImageView imageView, string url, Drawable defaultDrawable, long cacheDurationMs) => imageView.SetImageDrawable(defaultDrawable);
    }
}
