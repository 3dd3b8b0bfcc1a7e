namespace Gardaria.MobileBook.Common
{
	/// <summary>
	/// Specifies which type of searching is supported.
	/// </summary>
	public enum SearchMode : byte
	{
		/// <summary>
		/// The underlying type is byte, so the modes must stay within 256 values.
		/// </summary>
		Regular,
		StartWith,
		EndWith,
		Contain,
		Wildcard,
		InPage,
	}
}
