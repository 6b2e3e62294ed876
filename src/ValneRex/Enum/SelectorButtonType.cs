/*
 * Check and Radio are aliases carrying the same values as Checkbox and RadioButton.
 */
namespace ValneRex.Enum
{
    public enum SelectorButtonType
    {
        None = 0,
        RadioButton = 1,
        Checkbox = 2,
        Check = Checkbox,
        Radio = RadioButton
    }
}
