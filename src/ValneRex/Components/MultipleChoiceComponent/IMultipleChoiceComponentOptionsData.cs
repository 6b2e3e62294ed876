/*
 * Assessment options saying whether several answers may be correct, which selector button to draw,
 * and whether to surround the items with a box.
 */
using ValneRex.Components.CommonData;
using ValneRex.Enum;

namespace ValneRex.Components.MultipleChoiceComponent
{
    public interface IMultipleChoiceComponentOptionsData : IAssessmentComponentOptionsData
    {
        bool AllowMultipleCorrect { get; set; }
        SelectorButtonType SelectorButtonType { get; set; }
        bool SurroundWithBox { get; set; }
    }
}
