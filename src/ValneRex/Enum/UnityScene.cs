/*
 * ILE is 0, so a default value means ILE rather than None.
 */
namespace ValneRex.Enum
{
    public enum UnityScene
    {
        ILE = 0,
        None
    }
}
