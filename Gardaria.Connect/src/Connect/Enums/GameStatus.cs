/*
 * Game status stored as a short; the later names are aliases, so Ok, None and Normal all equal 0.
 */
namespace Gardaria.Connect.Enums
{
    public enum GameStatus : short
    {
        Normal = 0,
        GaveUp = 1,
        Expired = 2,
        Unknown = 99,
        Ok = Normal,
        None = Normal,
        GivenUp = GaveUp,
        Stopped = Expired
    }
}
