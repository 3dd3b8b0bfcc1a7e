/*
 * NavigationPage subclass that only passes its root page to the base.
 */
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
	public class GardariaNavigationPage : NavigationPage
	{
		public GardariaNavigationPage(Page page) : base(page)
		{
		}
	}
}
