/*
 * Left is 1, so Center is 2 and Right is 3, and 0 names no justification.
 */
namespace ValneRex.Enum
{
    public enum Justification
    {
        Left = 1,
        Center,
        Right
    }
}
