using System;
using Xamarin.Forms;
namespace Gardaria.MobileBook.Controls
{
	/// <summary>
	/// A wrapper class to set a custom {DataTemplateSelector}.
	/// - ViewModel should contain a collection of Items with specific wrapper created
	/// </summary>
	public interface IDataTemplateWrapper
	{
		/// <summary>
		/// Marks the template to use when no other wrapper's Type matches.
		/// </summary>
		bool IsDefault { get; set; }
		DataTemplate WrappedTemplate { get; set; }
		Type Type { get; }
	}
}
