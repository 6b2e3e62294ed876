/*
 * Show is 0 and the default; the two disable values differ only in whether a level is assigned.
 */
namespace ValneRex.Enum
{
    public enum ShowPretestAndLevelAssignment
    {
        Show = 0,
        DisableAndAssign = 1,
        DisableAndDoNotAssign = 2
    }
}
