/*
 * Layouts are numbered from 1, so the default value 0 names no layout.
 */
namespace ValneRex.Enum
{
    public enum AnswerLayoutType
    {
        RadioButton = 1,
        SelectText = 2,
        CheckBox = 3,
        Dropdown = 4
    }
}
