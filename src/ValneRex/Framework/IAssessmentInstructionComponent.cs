/*
 * Extends instruction components with a settable assessment component and with calls that play
 * option audio and highlight or unhighlight options, targets and checkmarks.
 */
using ValneRex.Components.CommonData;

namespace ValneRex.Framework
{
    public interface IAssessmentInstructionComponent : IInstructionComponent
    {
        IAssessmentComponent AssessmentComponent { get; set; }

        void PlayOptionAudio();
        void HighlightOption();
        void UnhighlightOption();
        void HighlightTarget();
        void UnhighlightTarget();
        void HighlightCheckmark();
        void UnhighlightCheckmark();
    }

    /// <summary>
    /// The test variant keeps only the assessment component link, not the highlight calls.
    /// </summary>
    public interface IAssessmentInstructionComponentForTest : IInstructionComponentForTest
    {
        IAssessmentComponent AssessmentComponent { get; set; }
    }
}
