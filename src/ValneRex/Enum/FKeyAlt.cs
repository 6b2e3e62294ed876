/*
 * Modifier used with a function key, with None at 0 as the default.
 */
namespace ValneRex.Enum
{
    public enum FKeyAlt
    {
        None = 0,
        Alt = 1,
        Ctrl = 2,
        Shift = 3
    }
}
