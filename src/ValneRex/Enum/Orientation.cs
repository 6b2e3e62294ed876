/*
 * Horizontal is 1 and Vertical is 2, so PORTRAIT becomes 3 and LANDSCAPE becomes 4.
 */
namespace ValneRex.Enum
{
    public enum Orientation
    {
        Horizontal = 1,
        Vertical = 2,
        PORTRAIT,
        LANDSCAPE
    }
}
