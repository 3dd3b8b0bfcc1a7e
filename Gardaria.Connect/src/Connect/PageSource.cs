
/*
 * Content sources stored as short values 0 to 8; every member except None is tagged through
 * StringValue with a three-letter code.
 */
namespace Gardaria.Connect
{
    public enum PageSource : short
    {
        [StringValue("dic")]
        Dictionary = 0,

        [StringValue("enc")]
        Encyclopedia = 1,

        [StringValue("wik")]
        Wikipedia = 2,

        [StringValue("med")]
        Medical = 3,

        [StringValue("law")]
        Legal = 4,

        [StringValue("fin")]
        Financial = 5,

        [StringValue("acr")]
        Acronym = 6,

        [StringValue("idi")]
        Idioms = 7,

        /// <summary>
        /// None (8) is the only member without a StringValue code.
        /// </summary>
        None = 8

    }
}
