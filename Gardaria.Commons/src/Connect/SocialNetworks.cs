/*
 * Byte-valued network identifiers with aliases: value 0 has seven names, and ToString on an
 * aliased value may return any of its names.
 */
namespace Gardaria.Connect
{
    public enum SocialNetworks : byte
    {
        TFD = 0,
        None = TFD,
        Tfd = TFD,
        WordHub = TFD,
        Gardaria = TFD,
        Wsn = TFD,
        Unknown = TFD,
        Facebook = 1,
        GooglePlus = 2,
        Google = GooglePlus,
        Twitter = 3,
        Yahoo = 4,
        Vkontakte = 5,
        Vk = Vkontakte,
        Native = 100,
        System = Native
    }
}
