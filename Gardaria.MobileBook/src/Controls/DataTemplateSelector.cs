/*
 * Base for choosing a data template per item; by default it returns null.
 */
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
	public class DataTemplateSelector
	{
		public virtual DataTemplate SelectTemplate (object item, BindableObject container)
		{
			return null;
		}
	}
}
