/*
 * Names six sound effects that callers pick by enum value.
 */
namespace Gardaria.WordHub {
    public enum Sounds {
        ButtonPressed, Win, NewGame, Ticking, Wrong, Ding
    }
}
