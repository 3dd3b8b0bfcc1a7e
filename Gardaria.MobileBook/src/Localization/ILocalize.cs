namespace Gardaria.MobileBook.Localization
{
	/// <summary>
	/// Implemented per platform, because culture detection depends on the operating system.
	/// </summary>
	public interface ILocalize
	{
		/// <summary>
		/// Gets the current OS culture name (e.g en-US).
		/// </summary>
		/// <returns>The current culture name</returns>
		string GetCurrentCultureName();

		/// <summary>
		/// Sets a new application culture.
		/// </summary>
		void SetLocale();
	}
}
