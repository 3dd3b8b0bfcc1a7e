/*
 * TableView subclass with no members beyond an empty constructor.
 */
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
	public class GardariaTableView : TableView
	{
		public GardariaTableView()
		{
		}
	}
}
