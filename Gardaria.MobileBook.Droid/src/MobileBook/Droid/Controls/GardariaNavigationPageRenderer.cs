/*
 * Android renderer for the shared navigation page that pushes and pops pages without the sliding
 * animation, whatever the caller asks for.
 */
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Gardaria.MobileBook.Controls.GardariaNavigationPage), typeof(Gardaria.MobileBook.Droid.Controls.GardariaNavigationPageRenderer))]

namespace Gardaria.MobileBook.Droid.Controls
{
	/// <summary>
	/// Gardaria navigation page renderer. Overrides default sliding animations.
	/// </summary>
	public class GardariaNavigationPageRenderer : NavigationRenderer
	{
		protected override Task<bool> OnPopViewAsync (Page page, bool animated)
		{
			// The animated flag is ignored and false is always passed, so pops happen instantly;
			// OnPushAsync below does the same for pushes.
			return base.OnPopViewAsync (page, false);
		}

		protected override Task<bool> OnPushAsync (Page view, bool animated)
		{
			return base.OnPushAsync (view, false);
		}
	}
}
