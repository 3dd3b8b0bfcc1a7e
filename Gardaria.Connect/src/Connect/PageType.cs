
/*
 * Two page kinds whose StringValue text is the member's own numeric value.
 */
namespace Gardaria.Connect
{
    public enum PageType : short
    {
        [StringValue("0")]
        DictionaryPage = 0,

        [StringValue("1")]
        EverydayFeed = 1,
    }
}
