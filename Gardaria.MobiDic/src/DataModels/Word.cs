/*
 * Internal holder for a single text value in Txt.
 */
namespace Gardaria.MobiDic.DataModels
{
    internal class Word
    {
        public string Txt { get; set; }
    }
}
