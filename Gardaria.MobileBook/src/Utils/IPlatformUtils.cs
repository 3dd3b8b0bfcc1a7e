/*
 * Contract with one method taking text and returning a string with diacritics removed.
 */
namespace Gardaria.MobileBook.Utils
{
	public interface IPlatformUtils
	{
		string RemoveDiacritics(string text);
	}
}
