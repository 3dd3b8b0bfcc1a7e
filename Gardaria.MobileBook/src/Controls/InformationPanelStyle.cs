namespace Gardaria.MobileBook.Controls
{
	/// <summary>
	/// Indicates the style of the information page
	/// </summary>
	public enum InformationPanelStyle
	{
		/// <summary>
		/// General is the zero value, so it is the default style.
		/// </summary>
		General,
		Important
	}
}
