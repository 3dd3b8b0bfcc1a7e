/*
 * Wraps a single text value in the Txt property.
 */
namespace Gardaria.MobileBook.DataModels
{
    internal class Word
    {
        public string Txt { get; set; }
    }
}
