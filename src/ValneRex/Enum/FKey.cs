/*
 * Function keys F1 to F12, each stored as its key number minus one, so F1 is 0.
 */
namespace ValneRex.Enum
{
    public enum FKey
    {
        F1 = 0,
        F2 = 1,
        F3 = 2,
        F4 = 3,
        F5 = 4,
        F6 = 5,
        F7 = 6,
        F8 = 7,
        F9 = 8,
        F10 = 9,
        F11 = 10,
        F12 = 11
    }
}
