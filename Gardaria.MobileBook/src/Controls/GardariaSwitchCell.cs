/*
 * SwitchCell subclass with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
	public class GardariaSwitchCell : SwitchCell
	{
		public GardariaSwitchCell()
		{
		}
	}
}
