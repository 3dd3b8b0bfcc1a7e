/*
 * Identifies an app; each alias name shares its base member's value.
 */
namespace Gardaria.Common.Enums
{
    public enum AppEnum
    {
        Tfd,
        TfdPro,
        WordHub,
        TouchFreeDictionaryApp = Tfd,
        TouchFreeDictionaryProApp = TfdPro,
        RateApp = WordHub
    }
}
