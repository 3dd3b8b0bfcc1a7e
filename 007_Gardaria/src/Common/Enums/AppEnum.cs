namespace Gardaria.Common.Enums
{
    public enum AppEnum
    {
        Tfd,
        TfdPro,
        WordHub
    }
}
