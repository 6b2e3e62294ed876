/*
 * Option flags for grading, drag-and-drop, returning an option to its start after a wrong answer,
 * and scoring against blank skills.
 */
using ValneRex.Components.CommonData;

namespace ValneRex.Components.SentenceBuilderComponent
{
    public interface ISentenceBuilderComponentOptionsData : IAssessmentComponentOptionsData
    {
        bool ShouldGrade { get; set; }
        bool AllowDragAndDrop { get; set; }
        bool MoveOptionToStartOnIncorrect { get; set; }
        bool ScoreAgainstBlankSkills { get; set; }
    }
}
